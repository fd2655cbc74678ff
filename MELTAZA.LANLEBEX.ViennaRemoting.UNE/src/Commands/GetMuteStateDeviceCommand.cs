/*
 * Queries a mute state with a caller-supplied command code and parameter, reading the reply from
 * the stream's current position; a device error gives false.
 */
using System.IO;
using System.Threading;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;


namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Command to get the activation state of the <see cref="Model.UneDevice.MuteState"/> state.
    /// </summary>
    internal class GetMuteStateDeviceCommand : ErrorAwareDeviceCommand<bool>
    {
        public GetMuteStateDeviceCommand(string command, byte[] parameter, System.TimeSpan? timeout, CancellationToken cancellationToken)
            : base(timeout, cancellationToken)
        {
            Command = command;
            Parameter = parameter;
        }

        protected override bool OnSuccess(MemoryStream data)
        {
            // Fewer than five bytes gives false without reading.
            if (data.Length < (2 + 3))
            {
                return false;
            }

            var bytes = new byte[2 + 3];
            data.Read(bytes, 0, 2 + 3);

            // Only bytes 1 and 2 decide: 'O','N' gives true, while 'O','F' as in an OFF reply
            // gives false.
            return bytes[1] == 'O' && bytes[2] == 'N';
        }

        protected override bool OnError(MemoryStream data)
        {
            return false;
        }
    }
}
