/*
 * Error codes fall into two groups: low values 2 to 11, and high values 253 to 255.
 */
namespace Evvodor.Lanlebex.Commanding.MPK.GeniumX4
{
    public enum InterfaceError
    {
        Busy = 2,
        CorruptedRequest = 3,
        FeedbackFailed = 11,

        Cancelled = 253,
        Timeout = 254,
        CorruptedResponse = 255,
    }
}
