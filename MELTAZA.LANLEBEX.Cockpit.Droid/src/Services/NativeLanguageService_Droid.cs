using System.Globalization;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;

namespace MELTAZA.LANLEBEX.Cockpit.Droid.Services
{
    /// <summary>
    /// The phone's language: Android sets the process's UI culture from the system locale.
    /// </summary>
    public class NativeLanguageService_Droid : INativeLanguageService
    {
        public CultureInfo GetOSLanguage()
        {
            return CultureInfo.CurrentUICulture;
        }
    }
}
