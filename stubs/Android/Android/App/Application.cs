// Stand-in for Android's Application: the app-wide context, and the main looper's
// SynchronizationContext.
using System.Threading;
using Android.OS;

namespace Android.App
{
    public class Application : Android.Content.Context
    {
        public static Android.Content.Context Context { get; } = new Application();

        public static SynchronizationContext SynchronizationContext => Looper.RequireMainLooper().SynchronizationContext;
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }
}
