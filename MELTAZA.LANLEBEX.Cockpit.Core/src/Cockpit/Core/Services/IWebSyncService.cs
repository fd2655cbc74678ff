using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// Uploads the active device's data for the signed-in user who consented to it: when the user
	/// logs in, when the device comes online and after each activity reading.
	/// </summary>
	public interface IWebSyncService
	{
		/// <summary>
		/// Uploads the device's data now; false when nothing was uploaded: the user is not logged
		/// in or has not consented, the device or the phone is offline, or the upload failed.
		/// </summary>
		Task<bool> SyncAsync();
	}
}
