// Stand-in for Xamarin.Essentials.FileSystem: the app's private data folder on this machine.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>
        /// The folder named by the COCKPIT_APP_DATA setting, else "Cockpit" under the user's local
        /// application data. It is created on first use.
        /// </summary>
        public static string AppDataDirectory
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("COCKPIT_APP_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Cockpit");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
