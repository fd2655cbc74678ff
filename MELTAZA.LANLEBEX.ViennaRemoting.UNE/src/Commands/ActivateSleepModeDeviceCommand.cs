using System;

using System.IO;
using System.Threading;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Constants;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Command to activate sleep mode of the device.
    /// </summary>
    /// <remarks>
    /// The device <b>instantly</b> closes the connection after the result (success/error) has been sent.
    /// </remarks>
    internal class ActivateSleepModeDeviceCommand : ErrorAwareDeviceCommand<Boolean>
    {
        /// <summary>
        /// The single parameter byte is sent unchanged after the command code.
        /// </summary>
        public ActivateSleepModeDeviceCommand(byte parameter, TimeSpan? timeout, CancellationToken token)
            : base(timeout, token)
        {
            Command = CommandCodes.ActivateSleepmodeCode;
            Parameter = new byte[] { parameter };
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
