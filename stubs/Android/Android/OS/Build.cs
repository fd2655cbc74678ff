// Stand-in for Android's Build.VERSION: the API level, from the setting ANDROID_SDK_INT (default
// 31, Android 12: the Bluetooth code asks for the scan and connect permissions and may still
// switch the radio on itself).
using System;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        M = 23,
        P = 28,
        S = 31,
        Tiramisu = 33
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; } =
                (BuildVersionCodes)int.Parse(Environment.GetEnvironmentVariable("ANDROID_SDK_INT") ?? "31");
        }
    }
}
