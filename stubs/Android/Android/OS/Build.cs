// Stand-in for Android's Build.VERSION: the API level, from the setting ANDROID_SDK_INT (default
// 31, Android 12: the Bluetooth code asks for the scan and connect permissions and may still
// switch the radio on itself).
using System;

namespace Android.OS
{
    /// <summary>
    /// API levels; the app names them by number.
    /// </summary>
    public enum BuildVersionCodes
    {
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; } =
                (BuildVersionCodes)int.Parse(Environment.GetEnvironmentVariable("ANDROID_SDK_INT") ?? "31");

            /// <summary>
            /// The Android version, from the setting ANDROID_RELEASE (default "12").
            /// </summary>
            public static string Release { get; } = Environment.GetEnvironmentVariable("ANDROID_RELEASE") ?? "12";
        }
    }
}
