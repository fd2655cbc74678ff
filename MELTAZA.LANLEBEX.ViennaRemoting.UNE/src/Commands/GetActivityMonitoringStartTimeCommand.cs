using System;
using System.IO;
using System.Threading;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    internal class GetActivityMonitoringStartTimeCommand : ErrorAwareDeviceCommand<DateTime>
    {
        public GetActivityMonitoringStartTimeCommand(byte command, TimeSpan? timeout, CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            this.Command = "uA";
            // Subcommand 1 followed by the caller's selector byte.
            this.Parameter = new byte[2] { 1, command };
        }

        protected override DateTime OnSuccess(MemoryStream data)
        {
            // Reply bytes are read in order hour, day, month, then the year as a fourth byte.
            var hour = data.ReadByte();
            var day = data.ReadByte();
            var month = data.ReadByte();
            // Arguments go to DateTime as year, month, day, hour; out-of-range values throw
            // ArgumentOutOfRangeException.
            return new DateTime(data.ReadByte(), month, day, hour, 0, 0);
        }

        protected override DateTime OnError(MemoryStream data)
        {
            throw new CommandException("GetActivityMonitoringStartTimeCommand");
        }
    }
}
