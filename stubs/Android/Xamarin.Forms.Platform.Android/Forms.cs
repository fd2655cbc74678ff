// Stand-in for Xamarin.Forms' Android start-up: Forms.Init installs the platform services that
// Forms needs (main thread, timers, sizes, system resources) on this machine's main looper.
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public enum AndroidTitleBarVisibility
    {
        Default,
        Never
    }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
            {
                return;
            }
            Device.PlatformServices = new AndroidPlatformServices(Looper.MainLooper);
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
            IsInitialized = true;
        }

        public static void SetTitleBarVisibility(Context activity, AndroidTitleBarVisibility visibility)
        {
        }
    }
}
