using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// Points the web service clients at the service urls of the app's environment.
	/// </summary>
	public interface IApiClientConfigurationService
	{
		/// <summary>
		/// Asks the environment service for the app's environment and reconfigures the auth,
		/// device data and consent clients with its urls; false, with the clients left as they
		/// were, when no environment could be had.
		/// </summary>
		Task<bool> ConfigureApiClientsAsync();
	}
}
