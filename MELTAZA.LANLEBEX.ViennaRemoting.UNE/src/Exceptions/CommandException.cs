/*
 * Exception thrown by command error handlers, whose message is the failing command's class name.
 */
using System;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions
{
    public class CommandException : Exception
    {
        public CommandException(string message) : base(message)
        {
        }
    }
}
