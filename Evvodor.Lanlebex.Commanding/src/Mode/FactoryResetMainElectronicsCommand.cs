/*
 * Defines a mode command aimed at the main electronics network node. It sets only its own
 * secondary byte and leaves the primary byte to ModeBaseCommand.
 */
namespace Evvodor.Lanlebex.Commanding.Mode
{
    public class FactoryResetMainElectronicsCommand : ModeBaseCommand
    {
        private const byte FACTORY_RESET_MAIN_ELECTRONICS_SECONDARY_BYTE = 0x21;

        public override byte SecondaryCommandByte { get; set; } = FACTORY_RESET_MAIN_ELECTRONICS_SECONDARY_BYTE;

        public FactoryResetMainElectronicsCommand()
        {
            Target = DeviceRemoting.UnifiedCommanding.NetworkLayer.NetworkNode.NETWORK_NODE_2_MAIN_ELECTRONICS;
        }
    }
}
