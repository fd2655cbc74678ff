using System.Collections.Generic;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The bound devices in the app database.
	/// </summary>
	public interface IDeviceDatabaseService
	{
		Task<List<OBDevice>> GetDevicesAsync();

		/// <summary>
		/// Null when no device is selected.
		/// </summary>
		Task<OBDevice> GetSelectedDeviceAsync();

		/// <summary>
		/// Inserts the device or replaces its stored row.
		/// </summary>
		Task SaveDeviceAsync(OBDevice device);

		Task DeleteDeviceAsync(OBDevice device);
	}
}
