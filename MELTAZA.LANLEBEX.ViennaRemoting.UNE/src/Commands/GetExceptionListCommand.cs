/*
 * Reads the exception list with the uX command, for which no parameter is set here. It returns the
 * reply without its first two bytes, and an error reply throws CommandException.
 */
using System;
using System.IO;
using System.Threading;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    internal class GetExceptionListCommand : ErrorAwareDeviceCommand<byte[]>
    {
        public GetExceptionListCommand(TimeSpan? timeout, CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            this.Command = "uX";
        }

        protected override byte[] OnSuccess(MemoryStream data)
        {
            // The two leading bytes are skipped and left out of the count, so a 10-byte reply
            // yields 8 bytes.
            data.Position = 2;
            var bytesCount = ((uint)data.Length - 2);
            return data.MemoryStreamToByteBuffer(0, bytesCount);
        }

        protected override byte[] OnError(MemoryStream data)
        {
            throw new CommandException("GetExceptionListCommand");
        }
    }
}
