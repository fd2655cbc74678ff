/*
 * Requests the battery capacity from the lower-body node using command bytes 0x62 and 0x72, and
 * keeps the one-byte value from the success response.
 */
using System.IO;
using Evvodor.Lanlebex.DeviceRemoting.UnifiedCommanding.ApplicationLayer;
using Evvodor.Lanlebex.DeviceRemoting.UnifiedCommanding.NetworkLayer;

namespace Evvodor.Lanlebex.Commanding.Battery
{
    public class BatteryCapacityCommand : ApplicationLayerCommand
    {
        private const byte BATTERY_CAPACITY_PRIMARY_BYTE = 0x62;
        private const byte BATTERY_CAPACITY_SECONDARY_BYTE = 0x72;

        public override byte PrimaryCommandByte { get; set; } = BATTERY_CAPACITY_PRIMARY_BYTE;

        public override byte SecondaryCommandByte { get; set; } = BATTERY_CAPACITY_SECONDARY_BYTE;

        public BatteryCapacityCommand()
        {
            Target = NetworkNode.LowerBody;
        }

        public byte BatteryCapacity { get; set; }

        public override void ReadSuccessContent(BinaryReader reader)
        {
            // Reads exactly one byte, so any further bytes in the response stay unread in the
            // stream.
            BatteryCapacity = reader.ReadByte();
        }
    }
}
