using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Manager
{
	/// <summary>
	/// Which of the app's features are offered where.
	/// </summary>
	public interface IFeaturesManager
	{
		/// <summary>
		/// Whether the account and activity features are offered in the country; null when that
		/// could not be found out.
		/// </summary>
		Task<bool?> IsActivityMonitoringAvailableAsync(string countryCode);
	}
}
