using SQLite;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Entities
{
	/// <summary>
	/// The app's own settings: one row in the app database, read and written by the settings
	/// service.
	/// </summary>
	public class AppSettings
	{
		public const int SETTINGS_ID = 1;

		[PrimaryKey]
		public int Id { get; set; } = SETTINGS_ID;

		public string SelectedLanguage { get; set; }

		public string SelectedCountryCode { get; set; }

		public bool AppUsageConsentAccepted { get; set; }

		public bool CpFeaturesActive { get; set; }
	}
}
