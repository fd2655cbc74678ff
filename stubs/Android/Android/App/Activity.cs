// Stand-in for Android's Activity: the screen that Android creates, starts, pauses and resumes.
// The Perform* methods are what the Android system calls; they run on the main looper.
using System;
using Android.OS;

namespace Android.App
{
    public class Activity : Android.Content.Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnResume()
        {
        }

        public void PerformCreate(Bundle savedInstanceState) => RunOnMainLooper(() => OnCreate(savedInstanceState));

        public void PerformPause() => RunOnMainLooper(OnPause);

        public void PerformResume() => RunOnMainLooper(OnResume);

        private static void RunOnMainLooper(Action action)
        {
            var looper = Looper.MainLooper ?? throw new InvalidOperationException("The main looper is not running.");
            looper.Post(action);
        }
    }
}
