using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The app's work while it runs: which features are offered, and the periodic reading of the
	/// activity data.
	/// </summary>
	public interface IBackgroundService
	{
		/// <summary>
		/// Configures the web service clients for the app's environment and offers the account and
		/// activity features (<see cref="ISettingsService.CpFeaturesActive"/>) when the selected
		/// country has them; the setting stays as it was while the services cannot be reached.
		/// </summary>
		Task CheckActivityMonitoringAvailability();
	}
}
