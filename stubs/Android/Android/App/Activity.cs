// Stand-in for Android's Activity: the screen that Android creates, starts, pauses and resumes.
// The Perform* methods are what the Android system calls; they run on the main looper. Every
// permission asked for is granted, and the answer comes back on the main looper. Its creation
// makes the app's private files folder, "files" in the app's data folder (the setting
// COCKPIT_APP_DATA, else "Cockpit" under the user's local application data), and makes it the
// Personal folder, as it is on Android.
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.App
{
    public class Activity : Android.Content.Context
    {
        public Window Window { get; } = new Window();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnResume()
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = permissions.Select(CheckSelfPermission).ToArray();
            RunOnMainLooper(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }

        public bool ShouldShowRequestPermissionRationale(string permission) => false;

        /// <summary>
        /// Logs the start; no screen answers with a result.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode) =>
            Log.Info("ActivityManager", "START " + intent + " for result " + requestCode);

        public void PerformCreate(Bundle savedInstanceState)
        {
            string data = System.Environment.GetEnvironmentVariable("COCKPIT_APP_DATA");
            if (string.IsNullOrEmpty(data))
                data = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create), "Cockpit");
            // .NET reads the Personal folder from XDG_DOCUMENTS_DIR when it is set and exists.
            System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Directory.CreateDirectory(Path.Combine(data, "files")).FullName);
            RunOnMainLooper(() => OnCreate(savedInstanceState));
        }

        public void PerformPause() => RunOnMainLooper(OnPause);

        public void PerformResume() => RunOnMainLooper(OnResume);

        private static void RunOnMainLooper(Action action) => Looper.RequireMainLooper().Post(action);
    }
}
