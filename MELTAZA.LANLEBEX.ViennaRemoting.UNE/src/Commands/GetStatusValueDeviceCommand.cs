/*
 * Fetches one status value using the State's own get command and hands the reply bytes to
 * State.ParseStatusGetCommandFeedback, whose result becomes the task result; a device error gives
 * false.
 */
using System.IO;
using System.Threading;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Constants;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Sends the command to get the given status value
    /// </summary>
    internal class GetStatusValueDeviceCommand : ErrorAwareDeviceCommand<bool>
    {
        private readonly State state;

        public GetStatusValueDeviceCommand(State state, System.TimeSpan? timeout, CancellationToken cancellationToken) 
            : base(timeout, cancellationToken)
        {
            this.state = state;
            
            Command = state.GetCmd.Cmd;
            Parameter = state.GetCmd.Parameter;
        }

        protected override bool OnSuccess(MemoryStream data)
        {
            data.Position = 0;
            // Rewinds, then skips the echoed command code plus one byte, e.g. 3 bytes for a
            // two-character code, and copies at most 34 bytes.
            var stateBytes = DataConverter.MemoryStreamToByteBuffer(data, state.GetCmd.Cmd.Length + 1, State.MAX_STATUSVALUE_LENGTH);

            if (stateBytes != null)
            {
                return state.ParseStatusGetCommandFeedback(stateBytes);
            }

            // A null buffer means the reply was no longer than the skipped echo.
            throw new InvalidDataException("Received no data from the device.");
        }

        protected override bool OnError(MemoryStream data)
        {
            return false;
        }
    }
}
