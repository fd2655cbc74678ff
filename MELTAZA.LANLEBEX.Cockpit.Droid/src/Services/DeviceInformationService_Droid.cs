using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Droid.Services;

namespace MELTAZA.LANLEBEX.Cockpit.Droid.Services
{
    /// <summary>
    /// The installed app's version: the manifest's versionName, as AppVersionService_Droid reads it.
    /// </summary>
    public class DeviceInformationService_Droid : AppVersionService_Droid, IDeviceInformationService
    {
        public string Version => GetVersionString();
    }
}
