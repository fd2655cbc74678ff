/*
 * Requests data with the ur command, which sends no parameter here. It returns the reply minus its
 * two leading bytes, and error replies throw CommandException.
 */
using System;
using System.IO;
using System.Threading;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    internal class GetRamOperationData : ErrorAwareDeviceCommand<byte[]>
    {
        public GetRamOperationData(TimeSpan? timeout, CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            this.Command = "ur";
        }

        protected override byte[] OnSuccess(MemoryStream data)
        {
            // Skipping two bytes shortens the result by two, so a 20-byte reply gives 18 bytes.
            data.Position = 2;
            var bytesCount = ((uint)data.Length - 2);
            return data.MemoryStreamToByteBuffer(0, bytesCount);
        }

        protected override byte[] OnError(MemoryStream data)
        {
            throw new CommandException("GetRamOperationData");
        }
    }
}
