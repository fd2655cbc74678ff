using System.Collections.Generic;
using MELTAZA.LANLEBEX.Cockpit.Core.Extensions;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The app's texts and the texts of the device configurations in the current language.
	/// </summary>
	public interface ITranslationService
	{
		string TranslateFromAppDb(string textItemId);

		string TranslateFromRemoteConfiguration(string textItemId);

		List<KeyValuePair<string, string>> GetCountryList();

		List<KeyValuePair<string, string>> GetLanguageList();

		string GetRemoteConfigurationTranslation(UneDeviceType deviceType, int xmlId, RemoteConfigurationTypeEnum? remoteConfigurationType);

		string GetRemoteConfigurationTranslation(string key);

		string GetRemoteConfigurationTranslationPreset(string text);
	}
}
