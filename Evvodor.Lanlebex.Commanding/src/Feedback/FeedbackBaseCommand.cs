using Evvodor.Lanlebex.DeviceRemoting.UnifiedCommanding.ApplicationLayer;

namespace Evvodor.Lanlebex.Commanding.Feedback
{
    /// <summary>
    /// Common base for feedback commands, which share the primary byte 'f'.
    /// </summary>
    public abstract class FeedbackBaseCommand : ApplicationLayerCommand
    {
        private const byte FEEDBACK_COMMAND_PRIMARY_BYTE = 0x66;

        public override byte PrimaryCommandByte { get; set; } = FEEDBACK_COMMAND_PRIMARY_BYTE;
    }
}
