/*
 * Reads one 32-bit counter with the uA command. The counter is chosen by the index byte placed
 * after two fixed parameter bytes, and an error reply throws CommandException.
 */
using System;
using System.IO;
using System.Threading;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    internal class GetActivityCounterCommand : ErrorAwareDeviceCommand<uint>
    {
        public GetActivityCounterCommand(byte counterIndex, TimeSpan? timeout, CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            this.Command = "uA";
            this.Parameter = new byte[3] { 2, 0xFF, counterIndex };
        }

        protected override uint OnSuccess(MemoryStream data)
        {
            // The buffer is one byte shorter than the whole stream and is filled from the current
            // position. BitConverter decodes its first four bytes in machine byte order, so bytes
            // 10 00 00 00 give 16 on little-endian hosts. Fewer than four bytes makes ToUInt32
            // throw.
            var result = new byte[data.Length - 1];
            data.Read(result, 0, (int)(data.Length - 1));

            return BitConverter.ToUInt32(result, 0);
        }

        protected override uint OnError(MemoryStream data)
        {
            throw new CommandException("GetActivityMonitoringStartTimeCommand");
        }
    }
}
