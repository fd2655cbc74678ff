/*
 * Fetches event log bytes with the Ed command. The start index is sent as four bytes in machine
 * byte order, so index 5 is sent as 05 00 00 00 on little-endian hosts. An error reply throws
 * CommandException.
 */
using System;
using System.IO;
using System.Threading;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    internal class GetEventlogCommand : ErrorAwareDeviceCommand<byte[]>
    {
        public GetEventlogCommand(int startIndex, TimeSpan? timeout, CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            this.Command = "Ed";
            this.Parameter = BitConverter.GetBytes(startIndex);
        }

        protected override byte[] OnSuccess(MemoryStream data)
        {
            // The count covers only the bytes left after the stream's current position, not the
            // whole reply.
            var bytesCount = (uint)(data.Length - data.Position);
            return data.MemoryStreamToByteBuffer(0, bytesCount);
        }

        protected override byte[] OnError(MemoryStream data)
        {
            throw new CommandException("GetNonVolatileOperatingDataCommand");
        }
    }
}
