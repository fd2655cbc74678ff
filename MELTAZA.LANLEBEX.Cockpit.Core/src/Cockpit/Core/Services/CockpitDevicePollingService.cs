using System;
using System.Threading;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.Vienna.Core.Services;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// Reads the battery, the charging and operating state and the mode of the device on the
	/// link at every polling interval, and works out the device state message from them and
	/// the device's next service date.
	/// </summary>
	public class CockpitDevicePollingService : DevicePollingService, ICockpitDevicePollingService
	{
		private const string LOG_TAG = nameof(CockpitDevicePollingService);

		/// <summary>
		/// A service due within this many days is announced.
		/// </summary>
		private const int SERVICE_PREWARNING_DAYS = 30;

		private readonly ICockpitBluetoothService bluetoothService;
		private readonly ITrace trace;
		private bool pollInProgress;

		public CockpitDevicePollingService(ICockpitBluetoothService bluetoothService, ITrace trace)
		{
			this.bluetoothService = bluetoothService;
			this.trace = trace;
			bluetoothService.ConnectionStateChanged += (sender, state) => OnDeviceStateUpdated(CurrentValues(-1));
		}

		#region ICockpitDevicePollingService

		public int BatteryPercentage { get; private set; } = -1;

		public BluetoothState ConnectionState => bluetoothService.ConnectionState;

		public DeviceStateMessage DeviceStateMessage { get; private set; }

		#endregion

		/// <summary>
		/// A poll still waiting for the device is not overlapped by the next one.
		/// </summary>
		protected override async void OnPolling(CancellationToken token)
		{
			if (pollInProgress)
			{
				return;
			}
			pollInProgress = true;
			try
			{
				var driver = bluetoothService.DeviceDriver;
				var timeout = CockpitBluetoothService.CommandTimeout;
				BatteryPercentage = await driver.GetBatteryPercentageAsync(timeout, token);
				var charging = await driver.GetDeviceChargingAsync(timeout, token);
				var operatingState = driver.IsOperatingStateSupported ? await driver.GetOperatingStateAsync(timeout, token) : null;
				var modeIndex = await driver.GetModeAsync(timeout, token);
				DeviceStateMessage = GetDeviceStateMessage(charging, operatingState, bluetoothService.ConnectedDevice?.NextService, BatteryPercentage);
				OnDeviceStateUpdated(CurrentValues(modeIndex));
			}
			catch (OperationCanceledException)
			{
				// The polling was stopped.
			}
			catch (TimeoutException)
			{
				OnPollingTimedOut();
			}
			catch (Exception e)
			{
				trace.LogException(e, LOG_TAG);
			}
			finally
			{
				pollInProgress = false;
			}
		}

		private DevicePollingValues CurrentValues(int modeIndex)
		{
			return new DevicePollingValues
			{
				BatteryPercentage = BatteryPercentage,
				ConnectionState = ConnectionState,
				DeviceStateMessage = DeviceStateMessage,
				ModeIndex = modeIndex
			};
		}

		/// <summary>
		/// The most urgent message: an error, charging, an empty battery, a warning, a low battery
		/// (at or below the level from which the pages remind of charging), a service due, then
		/// one due soon.
		/// </summary>
		private static DeviceStateMessage GetDeviceStateMessage(DeviceChargingCommandResult charging, OperatingState operatingState, DateTime? nextService, int battery)
		{
			var errorState = operatingState?.ErrorState ?? charging.DeviceErrorState;
			if (errorState == DeviceErrorState.Error || errorState == DeviceErrorState.SeriousError)
			{
				return DeviceStateMessage.Error;
			}
			if (charging.IsCharging)
			{
				return DeviceStateMessage.Charging;
			}
			if (battery == 0)
			{
				return DeviceStateMessage.BatteryCritical;
			}
			if (errorState == DeviceErrorState.Warning)
			{
				return DeviceStateMessage.WarningErrorState;
			}
			if (battery > 0 && battery <= ViewModel.BasicPageViewModel.UPPER_GX4_BATTERY_LOW_REMINDER_THRESHOLD)
			{
				return DeviceStateMessage.BatteryWarning;
			}
			if (nextService.HasValue && nextService.Value > DateTime.MinValue)
			{
				var daysToService = (nextService.Value.Date - DateTime.Today).Days;
				if (daysToService <= 0)
				{
					return DeviceStateMessage.ServiceDue;
				}
				if (daysToService <= SERVICE_PREWARNING_DAYS)
				{
					return DeviceStateMessage.ServicePrewarning;
				}
			}
			return DeviceStateMessage.NoWarning;
		}
	}
}
