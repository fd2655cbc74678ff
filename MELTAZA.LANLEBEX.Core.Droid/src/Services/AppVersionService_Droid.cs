/*
 * Reads the running app's version details from Android's PackageManager. Each call looks up
 * package info for the app's own package name, passing no flags.
 */
using Android.App;

using MELTAZA.LANLEBEX.Core.Droid.Services;
using MELTAZA.LANLEBEX.Core.Services;


namespace MELTAZA.LANLEBEX.Core.Droid.Services
{
    public class AppVersionService_Droid : IAppVersionService
    {
        public string GetVersionString()
        {
            var context = Application.Context;
            var pm = context.PackageManager;
            var output = pm.GetPackageInfo(context.PackageName, 0);
            return output.VersionName;
        }

        public string GetBuildString()
        {
            var context = Application.Context;
            var pm = context.PackageManager;
            var output = pm.GetPackageInfo(context.PackageName, 0);
            // VersionCode is the integer build number, returned as decimal text, so a code of 42
            // becomes "42".
            return output.VersionCode.ToString();
        }

        /// <summary>
        /// Returns the app's package name, Android's counterpart of a bundle identifier.
        /// </summary>
        public string GetBundleIdentifier()
        {
            return Application.Context.PackageName;
        }
    }
}
