using Evvodor.Lanlebex.DeviceRemoting.UnifiedCommanding.ApplicationLayer;

namespace Evvodor.Lanlebex.Commanding.Mode
{
    /// <summary>
    /// Common base for system mode commands, which share the primary byte 'm'.
    /// </summary>
    public abstract class ModeBaseCommand : ApplicationLayerCommand
    {
        private const byte MODE_COMMAND_PRIMARY_BYTE = 0x6D;

        public override byte PrimaryCommandByte { get; set; } = MODE_COMMAND_PRIMARY_BYTE;
    }
}
