using System.IO;
using System.Threading;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Command to get the mode of a connected device.
    /// </summary>
    internal class GetModeDeviceCommand : ErrorAwareDeviceCommand<int>
    {
        /// <summary>
        /// The command and parameter come from the device configuration, not from CommandCodes.
        /// </summary>
        public GetModeDeviceCommand(string command, byte[] parameter, System.TimeSpan? timeout, CancellationToken cancellationToken)
            : base(timeout, cancellationToken)
        {
            Command = command;
            Parameter = parameter;
        }

        protected override int OnSuccess(MemoryStream data)
        {
            // Extracts the mode index from the responded data.
            return data.ReadByte();
        }

        protected override int OnError(MemoryStream data)
        {
            throw new CommandException(nameof(GetModeDeviceCommand));
        }
    }
}
