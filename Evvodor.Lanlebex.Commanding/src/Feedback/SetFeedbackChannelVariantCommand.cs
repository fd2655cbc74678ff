/*
 * Selects a variant for one feedback channel under secondary byte 118, sending the channel code
 * and then the variant byte after the base payload.
 */
namespace Evvodor.Lanlebex.Commanding.Feedback
{
    public class SetFeedbackChannelVariantCommand : FeedbackBaseCommand
    {
        private const byte SET_FEEDBACK_CHANNEL_VARIANT_COMMAND_SECONDARY_BYTE = 118;

        public override byte SecondaryCommandByte { get; set; } = SET_FEEDBACK_CHANNEL_VARIANT_COMMAND_SECONDARY_BYTE;

        public FeedbackChannel FeedbackChannel { get; set; }
        public byte Variant { get; set; }

        public override void CreatePayload(System.IO.BinaryWriter writer)
        {
            base.CreatePayload(writer);
            // The channel byte must come before the variant byte; AllFeedbackChannels is sent as
            // 0.
            writer.Write((byte)FeedbackChannel);
            writer.Write(Variant);
        }
    }
}
