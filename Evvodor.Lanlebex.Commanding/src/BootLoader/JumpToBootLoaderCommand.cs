/*
 * Builds a command with bytes 0x65 and 0x75 aimed at the lower-body node's bootloader port,
 * carrying one update-type byte after whatever the base payload writes.
 */
using System.IO;
using Evvodor.Lanlebex.DeviceRemoting.UnifiedCommanding.ApplicationLayer;
using Evvodor.Lanlebex.DeviceRemoting.UnifiedCommanding.NetworkLayer;

namespace Evvodor.Lanlebex.Commanding.BootLoader
{
    public class JumpToBootLoaderCommand : ApplicationLayerCommand
    {
        private const byte BOOT_LOADER_COMMAND_PRIMARY_BYTE = 0x65;
        private const byte JUMP_TO_BOOT_LOADER_COMMAND_SECONDARY_BYTE = 0x75;

        public override byte PrimaryCommandByte { get; set; } = BOOT_LOADER_COMMAND_PRIMARY_BYTE;

        public override byte SecondaryCommandByte { get; set; } = JUMP_TO_BOOT_LOADER_COMMAND_SECONDARY_BYTE;

        public byte UpdateType { get; set; }

        public override void CreatePayload(BinaryWriter writer)
        {
            // The base payload must be written first so that the update-type byte follows it;
            // swapping the two calls would change the byte layout.
            base.CreatePayload(writer);
            writer.Write(UpdateType);
        }

        /// <summary>
        /// Target and port are set here rather than left at base defaults, but they stay settable
        /// after construction.
        /// </summary>
        public JumpToBootLoaderCommand()
        {
            Target = NetworkNode.LowerBody;
            TargetPort = NetworkPort.BootloaderPort;
        }
    }
}
