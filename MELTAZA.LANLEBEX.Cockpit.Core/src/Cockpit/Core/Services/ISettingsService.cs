using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The app's settings, read from the app database when the service is made; changes are
	/// kept by <see cref="SaveChangesAsync"/>.
	/// </summary>
	public interface ISettingsService
	{
		/// <summary>
		/// Language code ("en", "de", ...), empty until the user chose one.
		/// </summary>
		string SelectedLanguage { get; set; }

		/// <summary>
		/// Country code, empty until the user chose one.
		/// </summary>
		string SelectedCountryCode { get; set; }

		bool AppUsageConsentAccepted { get; set; }

		/// <summary>
		/// Whether the account and activity features are offered.
		/// </summary>
		bool CpFeaturesActive { get; set; }

		Task SaveChangesAsync();
	}
}
