/*
 * Writes a caller-given byte with the bp command and returns the second byte of the device reply.
 */
using System;
using System.IO;
using System.Threading;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Class to write the workflow info to the device
    /// </summary>
    internal class SetWorkflowInfoCommand : SimpleCommand<byte>
    {
        public SetWorkflowInfoCommand(byte value, TimeSpan? timeout, CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            this.Command = "bp";
            this.Parameter = new byte[] { value };
        }

        protected override byte OnProtocolEventReceived(MemoryStream data)
        {
            // The first reply byte is skipped, as in GetWorkflowInfoCommand. A one-byte reply
            // gives 255, because ReadByte returns -1 at the end.
            data.Position = 1;
            return (byte)data.ReadByte();
        }
    }
}
