/*
 * Reads one of the dates named in ServiceDate with the ua command, sending the enum's numeric
 * value as the only parameter byte, and decodes a six-byte reply.
 */
using System;
using System.IO;
using System.Threading;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Get a service date from device
    /// </summary>
    internal class GetServiceDateDeviceCommand : SimpleCommand<DateTime>
    {
        public GetServiceDateDeviceCommand(ServiceDate serviceDate, TimeSpan? timeout, CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            this.Command = "ua";
            // InitialOperation has value 2, the same parameter byte that
            // GetCommisioningDateDeviceCommand sends.
            this.Parameter = new byte[1] { (byte)serviceDate };
        }

        protected override DateTime OnProtocolEventReceived(MemoryStream data)
        {
            var result = new byte[6];

            // Any reply that is not exactly six bytes throws InvalidDataException, and bytes 0 and
            // 1 are ignored.
            if (data.Length != 6) throw new InvalidDataException($"Expected 6 bytes got '{data.Length}' bytes from the device.");
            data.Read(result, 0, 6);
            byte day = result[2];
            byte month = result[3];
            // The year is built little-endian from bytes 4 and 5, so 0x10 then 0x02 gives 528.
            ushort year = (ushort)(result[5] << 8 | result[4]);
            try
            {
                return new DateTime(year, month, day);
            }
            catch
            {
                // An invalid day, month or year falls back to year 1, month 1, day 1, which equals
                // DateTime.MinValue.
                return new DateTime(1, 1, 1);
            }
        }
    }
}
