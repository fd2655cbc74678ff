/*
 * Holds two named integer identifiers for acoustic feedback.
 */
namespace Evvodor.Lanlebex.Commanding.MPK.GeniumX4.Identifiers {
    public static class AcousticFeedbackIds
    {
        public const int INFO = 2;
        public const int SUCCESS = 18;
    }
}
