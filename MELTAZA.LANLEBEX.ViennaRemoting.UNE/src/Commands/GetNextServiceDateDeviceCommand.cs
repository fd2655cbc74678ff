/*
 * Reads the next service date with parameter 0x01 and decodes a fixed 6-byte reply into a
 * DateTime; bytes 0 and 1 are not used.
 */
using System;
using System.IO;
using System.Threading;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Constants;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Gets the next service date of the connected device.
    /// </summary>
    internal class GetNextServiceDateDeviceCommand : SimpleCommand<DateTime>
    {
        public GetNextServiceDateDeviceCommand(TimeSpan? timeout, CancellationToken cancellationToken) 
            : base(timeout, cancellationToken)
        {
            Command = CommandCodes.ReadNextServiceDate;
            Parameter = new byte[] { 0x01 };
        }

        protected override DateTime OnProtocolEventReceived(MemoryStream data)
        {
            var answer = new byte[6];

            // Any other length throws, so a short or long reply is an error rather than a guessed
            // date.
            if (data.Length != 6)
            {
                throw new InvalidDataException($"Expected 6 bytes got '{data.Length}' bytes from the device.");
            }

            data.Read(answer, 0, 6);

            var day = answer[2];
            var month = answer[3];
            // Day is byte 2, month byte 3, and the year is little-endian in bytes 4 and 5: 0x34,
            // 0x12 gives 0x1234.
            var year = (ushort)((answer[5] << 8) | answer[4]);

            try
            {
                return new DateTime(year, month, day);
            }
            catch
            {
                // An impossible combination, e.g. month 0, falls back to DateTime(1,1,1) instead
                // of throwing.
                return new DateTime(1, 1, 1);
            }
        }
    }
}
