/*
 * Sends caller-supplied command text and parameter bytes unchanged. The reply becomes a bool: true
 * for success and false for error, and its content is never inspected.
 */
using System;
using System.IO;
using System.Threading;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    ///  sends a xml to device
    /// </summary>
    internal class WriteXmlDeviceCommand : ErrorAwareDeviceCommand<bool>
    {
        public WriteXmlDeviceCommand(string command, byte[] parameter, TimeSpan? timeout, CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            this.Command = command;
            this.Parameter = parameter;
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
