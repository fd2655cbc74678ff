// Stand-in for Android's Activity: the screen that Android creates, starts, pauses and resumes.
// The Perform* methods are what the Android system calls; they run on the main looper. Every
// permission asked for is granted, and the answer comes back on the main looper.
using System;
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

        public void PerformCreate(Bundle savedInstanceState) => RunOnMainLooper(() => OnCreate(savedInstanceState));

        public void PerformPause() => RunOnMainLooper(OnPause);

        public void PerformResume() => RunOnMainLooper(OnResume);

        private static void RunOnMainLooper(Action action) => Looper.RequireMainLooper().Post(action);
    }
}
