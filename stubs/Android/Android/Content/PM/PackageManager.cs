// Stand-in for Android's PackageManager and the package enums the app names: the installed
// version comes from the settings ANDROID_VERSION_NAME (default "1.0") and ANDROID_VERSION_CODE
// (default 1).
using System;

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum LaunchMode
    {
        SingleTask = 2
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }

        public int VersionCode { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo
        {
            VersionName = Environment.GetEnvironmentVariable("ANDROID_VERSION_NAME") ?? "1.0",
            VersionCode = int.Parse(Environment.GetEnvironmentVariable("ANDROID_VERSION_CODE") ?? "1")
        };
    }
}
