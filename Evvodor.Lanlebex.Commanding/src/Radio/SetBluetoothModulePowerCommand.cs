/*
 * Builds a command that sets the Bluetooth module node's power state. The payload is the base
 * class's content followed by one byte for BluetoothPowerState. A success reply is read as one
 * byte that overwrites the same property.
 */
using Evvodor.Lanlebex.DeviceRemoting.UnifiedCommanding.ApplicationLayer;
using System;
using System.IO;

namespace Evvodor.Lanlebex.Commanding.Radio
{
    public class SetBluetoothModulePowerCommand : ApplicationLayerCommand
    {
        private const byte SET_BLUETOOTH_MODULE_POWER_COMMAND_PRIMARY_BYTE = 0x72;
        private const byte SET_BLUETOOTH_MODULE_POWER_COMMAND_SECONDARY_BYTE = 0x70;

        public override byte PrimaryCommandByte { get; set; } = SET_BLUETOOTH_MODULE_POWER_COMMAND_PRIMARY_BYTE;
        public override byte SecondaryCommandByte { get; set; } = SET_BLUETOOTH_MODULE_POWER_COMMAND_SECONDARY_BYTE;

        public SetBluetoothModulePowerCommand()
        {
            Target = DeviceRemoting.UnifiedCommanding.NetworkLayer.NetworkNode.NETWORK_NODE_7_BT_MODULE;
        }

        /// <summary>
        /// Represents the new state of the bluetooth module.
        /// </summary>
        public PowerState BluetoothPowerState { get; set; }

        /// <inheritdoc />
        public override void CreatePayload(BinaryWriter writer)
        {
            // The base content is written first, so the power byte always comes after it.
            base.CreatePayload(writer);
            writer.Write((byte) BluetoothPowerState);
        }

        /// <inheritdoc />
        public override void ReadSuccessContent(BinaryReader reader)
        {
            // Enum.ToObject accepts any byte, so a reply value that PowerState does not name is
            // stored as it is.
            BluetoothPowerState = (PowerState) Enum.ToObject(typeof(PowerState), reader.ReadByte());
        }
    }
}
