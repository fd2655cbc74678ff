/*
 * Gives the rest of the app one service for text lookup. App resx texts go through AppTranslate,
 * and remote-configuration texts go through RemoteConfigurationsTranslate with the culture from
 * ILocalize. Country and language lists come from their own helpers. The culture is read from
 * ILocalize on each call, so lookups follow the language selected at that moment.
 */
using System.Collections.Generic;
using MELTAZA.LANLEBEX.Cockpit.Core.Extensions;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Cockpit.Localization;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace MELTAZA.LANLEBEX.Cockpit.Services
{
    public class TranslationService : ITranslationService
    {
        private readonly ILocalize localize;

        public TranslationService(ILocalize localize)
        {
            this.localize = localize;
        }

        public string TranslateFromAppDb(string textItemId)
        {
            // Null or empty ids return an empty string before any resource lookup is made.
            if (string.IsNullOrEmpty(textItemId))
                return string.Empty;

            return AppTranslate.Translate(textItemId);
        }

        public string TranslateFromRemoteConfiguration(string textItemId)
        {
            if (string.IsNullOrEmpty(textItemId))
                return string.Empty;

            return RemoteConfigurationsTranslate.GetTranslation(textItemId, localize.GetCurrentCultureInfo());
        }

        public List<KeyValuePair<string, string>> GetCountryList()
        {
            return CountryTranslate.GetCountryList();
        }
        
        public List<KeyValuePair<string, string>> GetLanguageList()
        {
            return LanguageTranslate.GetLanguagesList();
        }

        public string GetRemoteConfigurationTranslation(UneDeviceType deviceType, int xmlId, RemoteConfigurationTypeEnum? remoteConfigurationType)
        {
            // Only GeniumX4 with a configuration type uses the type-specific lookup; other
            // devices, or a null type, use the general overload.
            if (deviceType == UneDeviceType.GeniumX4 && remoteConfigurationType != null)
                return RemoteConfigurationsTranslate.GetTranslation(deviceType, xmlId, remoteConfigurationType.Value, localize.GetCurrentCultureInfo());
            return RemoteConfigurationsTranslate.GetTranslation(deviceType, xmlId, localize.GetCurrentCultureInfo());
        }

        public string GetRemoteConfigurationTranslation(string key)
        {
            // Unlike TranslateFromRemoteConfiguration, this passes null or empty keys on without a
            // guard.
            return RemoteConfigurationsTranslate.GetTranslation(key, localize.GetCurrentCultureInfo());
        }

        public string GetRemoteConfigurationTranslationPreset(string text)
        {
            return RemoteConfigurationsTranslate.GetTranslationPreset(text, localize.GetCurrentCultureInfo());
        }
    }
}
