/*
 * Reads the workflow info with the bq command and returns the second byte of the reply.
 */
using System;
using System.IO;
using System.Threading;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Class to read the workflow info from the device
    /// </summary>
    internal class GetWorkflowInfoCommand : SimpleCommand<byte>
    {
        public GetWorkflowInfoCommand(TimeSpan? timeout, CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            this.Command = "bq";
        }

        protected override byte OnProtocolEventReceived(MemoryStream data)
        {
            // The first reply byte is skipped. If the reply holds only one byte, ReadByte returns
            // -1, which casts to 255.
            data.Position = 1;
            return (byte)data.ReadByte();
        }
    }
}
