using System;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions
{
    public class CommandException : Exception
    {
        /// <summary>
        /// Carries the given text as the exception message.
        /// </summary>
        public CommandException(string messeage) : base(messeage)
        {
        }
    }
}
