using System;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions
{
    /// <summary>
    /// Thrown when a device answers a command with an error.
    /// </summary>
    public class CommandException : Exception
    {
        public CommandException(string message) : base(message)
        {
        }
    }
}
