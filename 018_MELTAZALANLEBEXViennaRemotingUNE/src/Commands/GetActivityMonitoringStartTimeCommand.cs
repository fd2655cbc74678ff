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
            // Reply bytes are read in order h, min, sec, then a fourth byte.
            var h = data.ReadByte();
            var min = data.ReadByte();
            var sec = data.ReadByte();
            // Arguments go to DateTime as year, month, day, hour, so the fourth byte becomes the
            // year and h the hour; out-of-range values throw ArgumentOutOfRangeException.
            var it = new DateTime(data.ReadByte(), sec, min, h, 0, 0);
            return it;
        }

        protected override DateTime OnError(MemoryStream data)
        {
            throw new CommandException("GetActivityMonitoringStartTimeCommand");
        }
    }
}
