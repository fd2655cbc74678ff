using System;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using ObteZa.ActivityData.Models;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The activity monitoring of the active device: started on the device, its counters read
	/// into the app database, and the activity per day worked out from those readings.
	/// </summary>
	public interface IActivityDataService
	{
		/// <summary>
		/// Raised with today's activity after each reading of the device, on the thread that read
		/// it.
		/// </summary>
		event EventHandler<ActivityDataModel> ActivityDataUpdated;

		/// <summary>
		/// When the active device started its activity monitoring, to the hour; null while it has
		/// not, or while the app is offline.
		/// </summary>
		Task<DateTime?> GetMonitoringStartAsync();

		/// <summary>
		/// Starts the monitoring on the active device and keeps a first reading; false while the
		/// app is offline.
		/// </summary>
		Task<bool> StartActivityMonitoringAsync();

		/// <summary>
		/// Reads the active device's counters, keeps the reading and returns today's activity;
		/// null while the app is offline.
		/// </summary>
		Task<ActivityDataModel> ReadActivityDataAsync();

		/// <summary>
		/// The selected device's activity per day, from the kept readings; null without readings.
		/// </summary>
		Task<ActivityDataModel> GetActivityDataAsync(DateTime from, DateTime to);

		/// <summary>
		/// The selected device's last kept reading, null if there is none.
		/// </summary>
		Task<ActivityLog> GetLatestLogAsync();
	}
}
