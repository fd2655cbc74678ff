/*
 * Sends any command and parameter chosen by the caller and ignores the reply payload. It yields
 * true when the device echoes the command, and false when it answers with the error form: the
 * command's first letter followed by x.
 */
using System;
using System.IO;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Base-class for commands that return a boolean result value.
    /// </summary>
    class StandardBooleanDeviceCommand : ErrorAwareDeviceCommand<bool>
    {
        public StandardBooleanDeviceCommand(string command, byte[] parameter, TimeSpan? timeout, System.Threading.CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            Command = command;
            Parameter = parameter;
        }
        protected override bool OnSuccess(MemoryStream data)
        {
            return true;
        }
        protected override bool OnError(MemoryStream data)
        {
            return false;
        }
    }
}
