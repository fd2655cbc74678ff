/*
 * Sends the bluetooth deactivation code and maps the device's answer to a boolean: the success
 * path yields true, the error path false, and neither reads the payload.
 */
using System;
using System.IO;
using System.Threading;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Constants;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Command used to deactivate bluetooth, this is not possible while the bluetooth connection remains.
    /// </summary>
    internal class DeactivateBluetoothDeviceCommand : ErrorAwareDeviceCommand<Boolean>
    {
        public DeactivateBluetoothDeviceCommand(TimeSpan? timeout, CancellationToken cancellationToken)
            : base(timeout, cancellationToken)
        {
            // No Parameter is assigned here, so the request is made from the command code alone.
            Command = CommandCodes.DeactivateBluetooth;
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
