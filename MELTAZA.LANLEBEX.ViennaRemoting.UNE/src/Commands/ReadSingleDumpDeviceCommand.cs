/*
 * Reads one dump from the device with the ds command. It returns the dump bytes, or null when the
 * first byte read is not 100.
 */
using System;
using System.IO;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Command for reading a single dump.
    /// </summary>
    class ReadSingleDumpDeviceCommand : SimpleCommand<byte[]>
    {
        public ReadSingleDumpDeviceCommand(TimeSpan? timeout, System.Threading.CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            Command = "ds";
        }
        protected override byte[] OnProtocolEventReceived(MemoryStream data)
        {
            if (data.ReadByte() != 100)
                return null;
            // The buffer holds everything after the marker byte. For example, a 9-byte reply read
            // from its start yields 8 bytes.
            byte[] buffer = new byte[data.Length - 1];
            data.Read(buffer, 0, (int)(data.Length - 1));
            return buffer;
        }
    }
}
