/*
 * Reads the device's current sleep code as one byte of the success payload; an error reply throws
 * CommandException.
 */
using System;
using System.IO;
using System.Threading;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Constants;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Gets the current sleep code of a device.
    /// </summary>
    internal class GetSleepModeCodeDeviceCommand : ErrorAwareDeviceCommand<byte>
    {
        public GetSleepModeCodeDeviceCommand(TimeSpan? timeout, CancellationToken cancellationToken) 
            : base(timeout, cancellationToken)
        {
            Command = CommandCodes.GetSleepmodeCode;
        }

        protected override byte OnSuccess(MemoryStream data)
        {
            var toReturn = new byte[1];
            // Reads from the current position; if the stream is exhausted nothing is copied and
            // the result stays 0, indistinguishable from a real code 0.
            data.Read(toReturn, 0, 1);
            return toReturn[0];
        }

        protected override byte OnError(MemoryStream ev)
        {
            throw new CommandException(nameof(GetSleepModeCodeDeviceCommand));
        }
    }
}
