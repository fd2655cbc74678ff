using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Vienna.Core.Services
{
	/// <summary>
	/// Interface for system services, which are provided by the platform. 
	/// </summary>
	public interface ISystemService {

		/// <summary>
		/// Enables/disables idle timer. 
		/// Call IdleSettings(true) to enable device and screen dimmen on idle. 
		/// </summary>
		/// <param name="enableIdle">Flag, if idle should be enables</param>
		void IdleSettings(bool enableIdle);

		/// <summary>
		/// Requests the connectivity permissions. 
		/// </summary>
		/// <returns>The connectivity permissions async.</returns>
		Task<bool> RequestConnectivityPermissionsAsync();

		/// <summary>
		/// Opens the a URL with browser.
		/// </summary>
		/// <param name="url">URL.</param>
		void OpenUrlWithBrowser(string url);

		/// <summary>
		/// Checks the minimal system version for use of REMOTE.AC
		/// </summary>
		/// <returns><c>true</c>, if system version was checked, <c>false</c> otherwise.</returns>
		/// <param name="major">Major.</param>
		/// <param name="minor">Minor.</param>
		bool CheckSystemVersion(int major, int minor);

	}
}
