/*
 * Exception with a fixed message for an action that has no matching command.
 */
using System;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions
{
    public class UnknownCommandException : Exception
    {
        public UnknownCommandException() : base("No command found for this action")
        {
        }
    }
}
