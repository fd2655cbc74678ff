/*
 * Reads operating data with the ue command and returns everything after the first two reply bytes.
 * An error reply throws CommandException rather than returning an empty buffer.
 */
using System;
using System.IO;
using System.Threading;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    internal class GetNonVolatileOperatingDataCommand : ErrorAwareDeviceCommand<byte[]>
    {
        public GetNonVolatileOperatingDataCommand(TimeSpan? timeout, CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            this.Command = "ue";
        }

        protected override byte[] OnSuccess(MemoryStream data)
        {
            // The count is the total length minus the two skipped bytes, so a 40-byte reply gives
            // 38.
            data.Position = 2;
            var bytesCount = ((uint)data.Length - 2);
            return data.MemoryStreamToByteBuffer(0, bytesCount);
        }

        protected override byte[] OnError(MemoryStream data)
        {
            throw new CommandException("GetNonVolatileOperatingDataCommand");
        }
    }
}
