/*
 * Stops a feedback composition either by its id or, when StopCurrentFeedback is set, without any
 * id.
 */
namespace Evvodor.Lanlebex.Commanding.Feedback
{
    public class StopFeedbackCompositionCommand : FeedbackBaseCommand
    {
        private const byte STOP_FEEDBACK_COMPOSITION_COMMAND_SECONDARY_BYTE = 115;

        public override byte SecondaryCommandByte { get; set; } = STOP_FEEDBACK_COMPOSITION_COMMAND_SECONDARY_BYTE;

        public byte FeedbackId { get; set; }

        public bool StopCurrentFeedback { get; set; }

        public override void CreatePayload(System.IO.BinaryWriter writer)
        {
            base.CreatePayload(writer);

            // Payload length signals the mode: with StopCurrentFeedback set, the id byte is
            // omitted and FeedbackId is ignored.
            if(!StopCurrentFeedback)
                writer.Write(FeedbackId);
        }
    }
}
