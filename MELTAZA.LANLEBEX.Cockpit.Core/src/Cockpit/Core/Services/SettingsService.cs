using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.Storage.Core;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// Keeps the settings in their row of the app database; needs the database configured.
	/// </summary>
	public class SettingsService : ISettingsService
	{
		private readonly IDatabaseService databaseService;
		private readonly AppSettings settings;

		public SettingsService(IDatabaseService databaseService)
		{
			this.databaseService = databaseService;
			// The pages read the settings right after resolving this service, often on the main
			// thread; the row is read on a worker thread so that waiting for it there cannot
			// block the database's own continuations.
			settings = Task.Run(() => databaseService.GetAsync<AppSettings>(AppSettings.SETTINGS_ID)).GetAwaiter().GetResult()
				?? new AppSettings();
		}

		#region ISettingsService

		public string SelectedLanguage
		{
			get { return settings.SelectedLanguage; }
			set { settings.SelectedLanguage = value; }
		}

		public string SelectedCountryCode
		{
			get { return settings.SelectedCountryCode; }
			set { settings.SelectedCountryCode = value; }
		}

		public bool AppUsageConsentAccepted
		{
			get { return settings.AppUsageConsentAccepted; }
			set { settings.AppUsageConsentAccepted = value; }
		}

		public bool CpFeaturesActive
		{
			get { return settings.CpFeaturesActive; }
			set { settings.CpFeaturesActive = value; }
		}

		public Task SaveChangesAsync()
		{
			return databaseService.InsertOrReplaceAsync(settings);
		}

		#endregion
	}
}
