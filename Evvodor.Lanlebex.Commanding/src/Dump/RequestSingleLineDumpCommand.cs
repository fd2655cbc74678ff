/*
 * Requests a single dump line under secondary byte 115, optionally naming a node and port to dump.
 */
using System.IO;
using Evvodor.Lanlebex.DeviceRemoting.UnifiedCommanding.NetworkLayer;

namespace Evvodor.Lanlebex.Commanding.Dump
{
    public class RequestSingleLineDumpCommand : DumpBaseCommand
    {
        private const byte REQUEST_SINGLE_LINE_DUMP_COMMAND_SECONDARY_BYTE = 115;

        public override byte SecondaryCommandByte { get; set; } = REQUEST_SINGLE_LINE_DUMP_COMMAND_SECONDARY_BYTE;

        public NetworkNode? DumpTargetNode { get; set; }

        public NetworkPort? DumpTargetPort { get; set; }

        public override void CreatePayload(BinaryWriter writer)
        {
            base.CreatePayload(writer);
            // The port byte is written only together with a node byte, so a port set without a
            // node is dropped. The payload therefore gains zero, one or two bytes.
            if (DumpTargetNode.HasValue)
            {
                writer.Write((byte) DumpTargetNode.Value);
                if (DumpTargetPort.HasValue) writer.Write((byte) DumpTargetPort.Value);
            }
        }
    }
}
