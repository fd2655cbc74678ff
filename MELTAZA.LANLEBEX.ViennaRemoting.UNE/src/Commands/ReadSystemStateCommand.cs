/*
 * Reads the system state with the ud command and returns every reply byte after the first two.
 */
using System;
using System.IO;
using System.Threading;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// read system state
    /// </summary>
    internal class ReadSystemStateCommand : SimpleCommand<byte[]>
    {
        public ReadSystemStateCommand(TimeSpan? timeout, CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            this.Command = "ud";
        }

        protected override byte[] OnProtocolEventReceived(MemoryStream data)
        {
            // The buffer is sized from the full length before the position moves, so a 12-byte
            // reply yields 10 bytes. A reply under two bytes gives a negative size and throws.
            var result = new byte[data.Length - 2];
            data.Position = 2;
            data.Read(result, 0, result.Length);
            return result;
        }
    }
}
