/*
 * Starts dumping on the Lanlebex node with secondary byte 0x64, optionally aimed at a given node
 * and port.
 */
using System.IO;
using Evvodor.Lanlebex.DeviceRemoting.UnifiedCommanding.NetworkLayer;

namespace Evvodor.Lanlebex.Commanding.Dump
{
    public class StartDumpCommand : DumpBaseCommand
    {
        private const byte START_DUMP_COMMAND_SECONDARY_BYTE = 0x64;
        public override byte SecondaryCommandByte { get; set; } = START_DUMP_COMMAND_SECONDARY_BYTE;

        public NetworkNode? DumpTargetNode { get; set; }

        public NetworkPort? DumpTargetPort { get; set; }

        public override void CreatePayload(BinaryWriter writer)
        {
            base.CreatePayload(writer);
            // With no node set, nothing follows the base payload. A port follows only a node, so
            // setting DumpTargetPort alone has no effect.
            if (DumpTargetNode.HasValue)
            {
                writer.Write((byte) DumpTargetNode.Value);
                if (DumpTargetPort.HasValue) writer.Write((byte) DumpTargetPort.Value);
            }
        }
    }
}
