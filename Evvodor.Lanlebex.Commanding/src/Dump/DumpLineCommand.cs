/*
 * Receives one raw dump line over the streaming port and keeps the response bytes as an unparsed
 * array.
 */
using System.IO;

namespace Evvodor.Lanlebex.Commanding.Dump
{
    public class DumpLineCommand : DumpBaseCommand
    {
        private const byte DUMP_LINE_COMMAND_SECONDARY_BYTE = 0x6c;

        public override byte SecondaryCommandByte { get; set; } = DUMP_LINE_COMMAND_SECONDARY_BYTE;

        public byte[] DumpData { get; set; }

        public DumpLineCommand()
        {
            TargetPort = DeviceRemoting.UnifiedCommanding.NetworkLayer.NetworkPort.StreamingDeviceRemotingPort;
        }

        public override void ReadSuccessContent(BinaryReader reader)
        {
            var stream = reader.BaseStream;
            // Steps back one byte, so DumpData also includes the byte just before the reader's
            // position on entry.
            stream.Position--;
            // Reads to the end of the stream; for example, length 20 and position 5 after the step
            // back yield 15 bytes.
            DumpData = reader.ReadBytes((int) (stream.Length - stream.Position));
        }
    }
}
