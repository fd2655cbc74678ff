// Stand-in for the manifest attribute of an Android activity.
using System;
using Android.Content.PM;

namespace Android.App
{
    /// <summary>
    /// Lacks Xamarin.Android's MainLauncher and other attribute properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Name { get; set; }

        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public LaunchMode LaunchMode { get; set; }
    }
}
