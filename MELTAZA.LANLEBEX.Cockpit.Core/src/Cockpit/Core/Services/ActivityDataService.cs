/*
 * Reads the selected device's 16 activity counters and 8 timers over Bluetooth and stores each
 * full reading as one ActivityLog row. It hands that device's stored rows, oldest first, to the
 * activity calculation to get totals for a time span. The device calls return null or false while
 * deviceService.AppIsOnline is false, whereas GetActivityDataAsync and GetLatestLogAsync use
 * stored rows alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.Storage.Core;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;
using Newtonsoft.Json;
using ObteZa.ActivityData.Models;
using ObteZa.ActivityData.Services;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// Reads the activity counters of the active device with the "uA" commands and keeps each
	/// reading in the app database; ObteZa.ActivityData's calculation turns the readings into activity per day.
	/// </summary>
	public class ActivityDataService : IActivityDataService
	{
		/// <summary>
		/// 0 is sent to read the monitoring start; StartActivityMonitoringAsync sends 1 to start
		/// monitoring.
		/// </summary>
		private const byte READ_MONITORING_START = 0;
		private const byte START_MONITORING = 1;

		/// <summary>
		/// The device numbers its counters 0 to 15 and its timers after them.
		/// </summary>
		private const int COUNTER_COUNT = 16;
		private const int TIMER_COUNT = 8;

		/// <summary>
		/// The device counts the year of the monitoring start from 2000.
		/// </summary>
		private const int YEAR_BASE = 2000;

		private readonly ICockpitDeviceService deviceService;
		private readonly ICockpitBluetoothService bluetoothService;
		private readonly IDatabaseService databaseService;
		private readonly IActivityDataCalculationService calculationService = new ActivityDataCalculationService();

		public ActivityDataService(ICockpitDeviceService deviceService, ICockpitBluetoothService bluetoothService, IDatabaseService databaseService)
		{
			this.deviceService = deviceService;
			this.bluetoothService = bluetoothService;
			this.databaseService = databaseService;
		}

		#region IActivityDataService

		public event EventHandler<ActivityDataModel> ActivityDataUpdated;

		public async Task<DateTime?> GetMonitoringStartAsync()
		{
			if (!deviceService.AppIsOnline)
			{
				return null;
			}
			try
			{
				return await ReadMonitoringStartAsync(READ_MONITORING_START);
			}
			catch (CommandException)
			{
				// The device has not started its monitoring.
				return null;
			}
		}

		public async Task<bool> StartActivityMonitoringAsync()
		{
			if (!deviceService.AppIsOnline)
			{
				return false;
			}
			// A CommandException here is not caught and reaches the caller. On success a first
			// reading is stored at once.
			await ReadMonitoringStartAsync(START_MONITORING);
			await ReadLogAsync();
			return true;
		}

		public async Task<ActivityDataModel> ReadActivityDataAsync()
		{
			if (!deviceService.AppIsOnline)
			{
				return null;
			}
			await ReadLogAsync();
			// Today runs from midnight to now; the event carries the same value that is returned,
			// null included.
			var today = await GetActivityDataAsync(DateTime.Today, DateTime.Now);
			ActivityDataUpdated?.Invoke(this, today);
			return today;
		}

		public async Task<ActivityDataModel> GetActivityDataAsync(DateTime from, DateTime to)
		{
			var logs = await GetLogsAsync();
			var activityData = calculationService.CreateActivityData(logs.Select(log => log.ToRawActivityData()).ToList(), from, to);
			if (activityData != null)
			{
				// From and To are set only on a non-null result; a null from the calculation is
				// passed through unchanged.
				activityData.From = from;
				activityData.To = to;
			}
			return activityData;
		}

		public async Task<ActivityLog> GetLatestLogAsync()
		{
			return (await GetLogsAsync()).LastOrDefault();
		}

		#endregion

		private async Task<DateTime> ReadMonitoringStartAsync(byte command)
		{
			var start = await bluetoothService.DeviceDriver.GetActivityMonitoringStartTimeAsync(command, CockpitBluetoothService.CommandTimeout);
			// For example, a device year of 24 becomes 2024.
			return start.AddYears(YEAR_BASE);
		}

		/// <summary>
		/// The selected device's readings, oldest first, as the calculation needs them.
		/// </summary>
		private async Task<List<ActivityLog>> GetLogsAsync()
		{
			// Uses the cached selection; with no selected device there are no rows, and the
			// calculation gets an empty list.
			var device = await deviceService.GetSelectedDevice(forceLoadingFromDb: false);
			if (device == null)
			{
				return new List<ActivityLog>();
			}
			var logs = await databaseService.GetAllAsync<ActivityLog>(log => log.SerialNumber == device.SerialNumber);
			return logs.OrderBy(log => log.CreationDate).ToList();
		}

		private async Task ReadLogAsync()
		{
			var device = await deviceService.GetSelectedDevice(forceLoadingFromDb: false);
			var driver = bluetoothService.DeviceDriver;
			var counters = new Dictionary<string, uint>();
			var timers = new Dictionary<string, uint>();
			// Each index from 0 to 23 takes one command round trip. Indices 0 to 15 fill the
			// counters and 16 to 23 the timers, so index 18 is stored as "Activity Timer 2".
			for (var index = 0; index < COUNTER_COUNT + TIMER_COUNT; index++)
			{
				var value = await driver.GetActivityCounterAsync((byte)index, CockpitBluetoothService.CommandTimeout);
				if (index < COUNTER_COUNT)
				{
					counters["Activity Counter " + index] = value;
				}
				else
				{
					timers["Activity Timer " + (index - COUNTER_COUNT)] = value;
				}
			}
			// A failing read leaves the loop by exception before this insert, so only complete
			// readings are stored. Rows are keyed by serial number, which GetLogsAsync filters on.
			await databaseService.InsertAsync(new ActivityLog
			{
				SerialNumber = device.SerialNumber,
				ProductName = device.UneDeviceType.ToString(),
				RulesetVersion = device.RulesetVersion,
				CreationDate = DateTime.Now,
				Counters = JsonConvert.SerializeObject(counters),
				Timers = JsonConvert.SerializeObject(timers)
			});
		}
	}
}
