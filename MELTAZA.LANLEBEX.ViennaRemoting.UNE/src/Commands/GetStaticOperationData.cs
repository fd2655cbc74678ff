/*
 * Reads data with the uf command and returns the reply minus its first two bytes. An error reply
 * throws CommandException instead of giving a result.
 */
using System;
using System.IO;
using System.Threading;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    internal class GetStaticOperationData : ErrorAwareDeviceCommand<byte[]>
    {
        public GetStaticOperationData(TimeSpan? timeout, CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            this.Command = "uf";
        }

        protected override byte[] OnSuccess(MemoryStream data)
        {
            // The two leading bytes are excluded from both the read position and the count, so 12
            // bytes become 10.
            data.Position = 2;
            var bytesCount = ((uint)data.Length - 2);
            return data.MemoryStreamToByteBuffer(0, bytesCount);
        }

        protected override byte[] OnError(MemoryStream data)
        {
            throw new CommandException("GetStaticOperationData");
        }
    }
}
