/*
 * Sends the uC command with the caller's filter bytes as its parameter and reduces the device
 * reply to a bool. An error reply raises CommandException instead of returning a value.
 */
using System;
using System.IO;
using System.Threading;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// check the last exception list on the device
    /// </summary>
    internal class CheckLastExceptionListCommand : ErrorAwareDeviceCommand<bool>
    {
        public CheckLastExceptionListCommand(byte[] exceptionFilter, TimeSpan? timeout, CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            this.Command = "uC";
            this.Parameter = exceptionFilter;
        }

        protected override bool OnError(MemoryStream data)
        {
            throw new CommandException("Error on getting exception list");
        }

        protected override bool OnSuccess(MemoryStream data)
        {
            // Only the next byte is read: 0x01 gives true, anything else gives false. On an
            // exhausted stream ReadByte returns -1, which casts to 0xFF, so the result is false.
            return (byte)data.ReadByte() == (byte)0x01;
        }
    }
}
