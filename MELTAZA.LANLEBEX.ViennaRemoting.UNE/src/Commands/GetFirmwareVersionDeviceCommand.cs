/*
 * Reads the firmware version as text from the reply, rewound to its start.
 */
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Constants;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;
using System;
using System.IO;
using System.Threading;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Command to get the firmware version of a connected device.
    /// </summary>
    internal class GetFirmwareVersionDeviceCommand : SimpleCommand<string>
    {
        public GetFirmwareVersionDeviceCommand(System.TimeSpan? timeout, CancellationToken cancellationToken)
            : base(timeout, cancellationToken)
        {
            Command = CommandCodes.ReadVersion;
        }

        protected override string OnProtocolEventReceived(MemoryStream data)
        {
            data.Position = 0;

            // Skips the first byte and copies at most 20 more; a reply of one byte or less gives
            // null.
            var returnBytes = DataConverter.MemoryStreamToByteBuffer(data, 1, 20);

            // Fewer than three copied bytes count as no version, so a 3-byte reply returns an
            // empty string; longer ones are decoded as UTF-8.
            if (returnBytes != null && returnBytes.Length > 2)
            {
                //Convert byte array to string
                return DataConverter.BytesToText(returnBytes, true);
            }

            return String.Empty;
        }
    }
}
