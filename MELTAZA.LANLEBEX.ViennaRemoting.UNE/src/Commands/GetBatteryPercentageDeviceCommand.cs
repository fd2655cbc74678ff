/*
 * Requests the battery reading with the battery code and parameter byte 0x06, and returns the
 * second byte of the success payload as the percentage; a device error becomes a CommandException.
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
    /// Command to get the battery percentage of a connected device.
    /// </summary>
    internal class GetBatteryPercentageDeviceCommand : ErrorAwareDeviceCommand<int>
    {
        public GetBatteryPercentageDeviceCommand(TimeSpan? timeout, CancellationToken cancellationToken)
            : base(timeout, cancellationToken)
        {
            Command = CommandCodes.Battery;
            Parameter = new byte[] { 0x06 };
        }

        protected override int OnSuccess(MemoryStream data)
        {
            //Filter Battery Symbol
            data.ReadByte();
            // ReadByte returns -1 at end of stream, so a payload shorter than two bytes yields -1
            // instead of throwing.
            var percentage = data.ReadByte();
            return percentage;
        }

        protected override int OnError(MemoryStream data)
        {
            throw new CommandException(nameof(GetBatteryPercentageDeviceCommand));
        }
    }
}
