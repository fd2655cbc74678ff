/*
 * Maps the device-table operations onto the generic database service for OBDevice rows. Each
 * method hands back the database task directly instead of awaiting it. The table must already
 * exist, so the database has to be configured first.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.Storage.Core;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The devices' table of the app database; needs the database configured.
	/// </summary>
	public class DeviceDatabaseService : IDeviceDatabaseService
	{
		private readonly IDatabaseService databaseService;

		public DeviceDatabaseService(IDatabaseService databaseService)
		{
			this.databaseService = databaseService;
		}

		#region IDeviceDatabaseService

		public Task<List<OBDevice>> GetDevicesAsync()
		{
			return databaseService.GetAllAsync<OBDevice>();
		}

		public Task<OBDevice> GetSelectedDeviceAsync()
		{
			// Looks for the row flagged as selected. No match gives null.
			return databaseService.GetAsync<OBDevice>(device => device.IsSelected == true);
		}

		public Task SaveDeviceAsync(OBDevice device)
		{
			// A device already stored under the same key is overwritten, not duplicated.
			return databaseService.InsertOrReplaceAsync(device);
		}

		public Task DeleteDeviceAsync(OBDevice device)
		{
			return databaseService.DeleteAsync(device);
		}

		#endregion
	}
}
