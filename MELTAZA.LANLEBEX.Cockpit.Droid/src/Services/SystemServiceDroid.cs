using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using MELTAZA.LANLEBEX.Vienna.Core.Services;

namespace MELTAZA.LANLEBEX.Cockpit.Droid.Services
{
    /// <summary>
    /// The system services of Android: the screen's idle timeout and the permissions go through
    /// the running MainActivity.
    /// </summary>
    public class SystemServiceDroid : ISystemService
    {
        public void IdleSettings(bool enableIdle)
        {
            // While KeepScreenOn is set the screen neither dims nor locks.
            if (enableIdle)
            {
                MainActivity.Instance.Window.ClearFlags(WindowManagerFlags.KeepScreenOn);
            }
            else
            {
                MainActivity.Instance.Window.AddFlags(WindowManagerFlags.KeepScreenOn);
            }
        }

        public Task<bool> RequestConnectivityPermissionsAsync()
        {
            return MainActivity.Instance.RequestConnectivityPermissionsAsync();
        }

        public void OpenUrlWithBrowser(string url)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            intent.SetFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
        }

        /// <summary>
        /// True when Android is at least major.minor; the release reads e.g. "12" or "8.1.0".
        /// </summary>
        public bool CheckSystemVersion(int major, int minor)
        {
            var parts = Android.OS.Build.VERSION.Release.Split('.');
            var release = new Version(int.Parse(parts[0]), parts.Length > 1 ? int.Parse(parts[1]) : 0);
            return release >= new Version(major, minor);
        }
    }
}
