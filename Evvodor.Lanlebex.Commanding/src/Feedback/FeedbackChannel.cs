/*
 * Byte codes for feedback channels, where 0 addresses all channels together.
 */
namespace Evvodor.Lanlebex.Commanding.Feedback
{
    public enum FeedbackChannel : byte
    {
        AllFeedbackChannels = 0x00,
        AcousticFeedbackChannel = 0x01,
        VisualFeedbackChannel = 0x02,
        TactileFeedbackChannel = 0x03
    }
}
