namespace Evvodor.Lanlebex.Commanding.Feedback
{
    // Values that are send to the UC for identifying how important a feedback is. DON'T MODIFY!
    public enum FeedbackSignificance : byte
    {
        /// <summary>
        /// Values are byte-sized. Higher numbers mean more important feedback, from 10 up to 100.
        /// </summary>
        Debug = 10,
        HeartbeatSignal = 25,
        FeedbackOnAnInteractionOrGeneralInfo = 40,
        Warning = 60,
        ErrorThatRequiresMediumTermUserIntervention = 75,
        CriticalErrorThatRequiresImmediateUserIntervenction = 90,
        SafetyRelevantError = 100,
    }
}
