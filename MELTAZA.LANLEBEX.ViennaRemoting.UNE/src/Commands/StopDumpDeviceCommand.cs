/*
 * Sends the de command, with no parameter set here, and reports a success reply as true and an
 * error reply as false, without reading either.
 */
using System;
using System.IO;
using System.Threading;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Stops dumping the device memory
    /// </summary>
    internal class StopDumpDeviceCommand : ErrorAwareDeviceCommand<bool>
    {
        public StopDumpDeviceCommand(TimeSpan? timeout, CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            this.Command = "de";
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
