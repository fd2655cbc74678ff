/*
 * Requests a date with the ua command and parameter byte 2, then decodes the six-byte reply into a
 * DateTime.
 */
using System;
using System.IO;
using System.Threading;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Class to retrieve Comisioning date
    /// </summary>
    internal class GetCommisioningDateDeviceCommand : SimpleCommand<DateTime>
    {
        public GetCommisioningDateDeviceCommand(TimeSpan? timeout, CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            this.Command = "ua";
            this.Parameter = new byte[1] { 2 };
        }

        protected override DateTime OnProtocolEventReceived(MemoryStream data)
        {
            var result = new byte[6];

            // A reply of any other length is rejected before anything is read. The first two of
            // the six bytes are not used.
            if (data.Length != 6) throw new InvalidDataException($"Expected 6 bytes got '{data.Length}' bytes from the device.");
            data.Read(result, 0, 6);
            byte day = result[2];
            byte month = result[3];
            // The year is little-endian in bytes 4 and 5, so 0x10 then 0x02 gives 0x0210 = 528.
            ushort year = (ushort)(result[5] << 8 | result[4]);
            try
            {
                return new DateTime(year, month, day);
            }
            catch
            {
                // An impossible date, such as month 0, makes the constructor throw, and the result
                // is then DateTime.MinValue.
                return new DateTime();
            }
        }
    }
}
