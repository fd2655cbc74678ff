/*
 * Sends the single-character m command, with no parameter, to reset the device.
 */
using System;
using System.IO;
using System.Threading;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary> 
    /// Class to Resets Device
    /// </summary>
    internal class ResetDeviceCommand : SimpleCommand<bool>
    {
        public ResetDeviceCommand(TimeSpan? timeout, CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            this.Command = "m";
        }

        protected override bool OnProtocolEventReceived(MemoryStream data)
        {
            // Any reply that arrives counts as success; its content is never read.
            return true;
        }
    }
}
