/*
 * Builds the beep request from the command code plus four parameter bytes chosen by the beep type,
 * and completes with true for any received protocol event, since the reply content is never
 * inspected.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Constants;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    internal class BeepCommand : SimpleCommand<bool>
    {
        internal enum BeepType
        {
            Connecting,
            Setup
        }

        public BeepCommand(BeepType type, TimeSpan? timeout, CancellationToken cancellationToken)
            : base(timeout, cancellationToken)
        {
            Command = CommandCodes.Beep;
            // A value outside the two enum members leaves Parameter unset.
            if (type == BeepType.Connecting)
            {
                // BitConverter writes each ushort in the platform's byte order, little-endian on
                // common hardware, so Parameter is beep low, beep high, pause low, pause high.
                var beep = BitConverter.GetBytes((ushort)57344);
                var pause = BitConverter.GetBytes((ushort)3050);
                //beep, pause
                Parameter = beep.Concat(pause).ToArray();

            }
            else if (type == BeepType.Setup)
            {
                byte[] beep = BitConverter.GetBytes((ushort)57799);
                byte[] pause = BitConverter.GetBytes((ushort)3050);
                //beep, pause
                Parameter = beep.Concat(pause).ToArray();
            }
        }

        protected override bool OnProtocolEventReceived(MemoryStream data)
        {
            data.Position = 0;

            return true;
        }
    }
}
