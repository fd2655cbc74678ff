/*
 * Keeps the selected device cached from the database and ties the driver, the Bluetooth link and
 * the status polling together. Selecting a device clears the selection on the other stored
 * devices, loads the device's stored XML configuration into the driver and connects to it unless
 * it is in deep sleep. A successful connection reads the current mode, sets AppIsOnline and starts
 * polling; a Disconnected state stops polling and clears AppIsOnline. Device operations pass
 * straight to the driver with the shared command timeout. Sleep closes the link, and resume
 * reconnects a selected device that is awake while the app is offline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The stored devices and the active one. The app is online while the link to the active
	/// device is open and authenticated; the device is polled meanwhile, and its mode follows
	/// the polls. The link is closed when the app sleeps and opened again when it resumes.
	/// </summary>
	public class CockpitDeviceService : DeviceService, ICockpitDeviceService
	{
		private const string LOG_TAG = nameof(CockpitDeviceService);

		private readonly ICockpitBluetoothService bluetoothService;
		private readonly IDeviceDatabaseService deviceDatabaseService;
		private readonly ICockpitDevicePollingService devicePollingService;
		private readonly ITrace trace;
		private OBDevice selectedDevice;
		/// <summary>
		/// Tells "not loaded yet" apart from "loaded, but no device selected", so a null from the
		/// database is also cached and not read again on every call.
		/// </summary>
		private bool selectedDeviceLoaded;

		public CockpitDeviceService(ICockpitBluetoothService bluetoothService, IDeviceDatabaseService deviceDatabaseService,
			ICockpitDevicePollingService devicePollingService, ICockpitAppLifeCycleService appLifeCycleService, ITrace trace)
		{
			this.bluetoothService = bluetoothService;
			this.deviceDatabaseService = deviceDatabaseService;
			this.devicePollingService = devicePollingService;
			this.trace = trace;
			bluetoothService.ConnectionStateChanged += BluetoothServiceOnConnectionStateChanged;
			devicePollingService.DeviceStateUpdated += DevicePollingServiceOnDeviceStateUpdated;
			appLifeCycleService.AppEnteringModeSleep += AppLifeCycleServiceOnAppEnteringModeSleep;
			appLifeCycleService.AppEnteringModeResume += AppLifeCycleServiceOnAppEnteringModeResume;
		}

		private IUneDeviceDriver Driver => bluetoothService.DeviceDriver;

		private IEnumerable<Mode> Modes => DeviceConfiguration?.Modes?.Values ?? Enumerable.Empty<Mode>();

		private static TimeSpan Timeout => CockpitBluetoothService.CommandTimeout;

		public UneDevice DeviceConfiguration => Driver.DriverConfig;

		#region Stored devices

		public async Task<OBDevice> GetSelectedDevice(bool forceLoadingFromDb)
		{
			// forceLoadingFromDb reads the database again even when a value is cached; otherwise
			// the database is asked only on the first call.
			if (forceLoadingFromDb || !selectedDeviceLoaded)
			{
				selectedDevice = await deviceDatabaseService.GetSelectedDeviceAsync();
				selectedDeviceLoaded = true;
			}
			return selectedDevice;
		}

		public Task<List<OBDevice>> GetStoredDevicesAsync()
		{
			return deviceDatabaseService.GetDevicesAsync();
		}

		public async Task SetActiveDeviceAsync(OBDevice device)
		{
			// Stored devices with another address lose their selection and are saved; one with the
			// same address is skipped, because the given device is saved below anyway.
			foreach (var storedDevice in await deviceDatabaseService.GetDevicesAsync())
			{
				if (storedDevice.IsSelected && storedDevice.Address != device.Address)
				{
					storedDevice.IsSelected = false;
					await deviceDatabaseService.SaveDeviceAsync(storedDevice);
				}
			}
			device.IsSelected = true;
			await deviceDatabaseService.SaveDeviceAsync(device);
			selectedDevice = device;
			selectedDeviceLoaded = true;

			// A device bound just now is on the link already, with its configuration loaded.
			if (bluetoothService.ConnectionState == BluetoothState.Authorized && bluetoothService.ConnectedDevice?.Address == device.Address)
			{
				// The disconnect and reconnect are skipped; the open link and the configuration in
				// the driver stay as they are.
				await GoOnlineAsync();
				return;
			}

			// Any current link is closed before the driver is given the new device's configuration
			// and a new connection is opened.
			await bluetoothService.DisconnectDeviceAsync();
			// The previous device's configuration is dropped before the stored XML of this device
			// is loaded.
			Driver.DriverConfig = null;
			Driver.SetDeviceConfigFromXML(device.RemoteXml1, device.RemoteXml2, device.SlidersXml);
			// A device in deep sleep is not connected; it stays offline until
			// DeactivateDeepSleepModeAsync connects it.
			if (!device.DeepSleepMode)
			{
				await ConnectSelectedDeviceAsync();
			}
		}

		public Task SaveDevice(OBDevice device)
		{
			return deviceDatabaseService.SaveDeviceAsync(device);
		}

		public async Task DeleteDeviceAsync(OBDevice device)
		{
			// Only deleting the selected device closes the link and clears the driver's
			// configuration and the cache. selectedDeviceLoaded stays true, so GetSelectedDevice
			// returns null until it is forced to reload.
			if (selectedDevice?.Address == device.Address)
			{
				await bluetoothService.DisconnectDeviceAsync();
				Driver.DriverConfig = null;
				selectedDevice = null;
			}
			await deviceDatabaseService.DeleteDeviceAsync(device);
		}

		#endregion

		#region What the device supports

		public bool CurrentModeIsSafetyMode()
		{
			// True when a known mode index is missing from the configured modes. For example, with
			// modes 0, 1 and 2, index 5 gives true, while index -1 or a missing configuration
			// gives false.
			return DeviceConfiguration != null && CurrentlySelectedModeIndex >= 0 && Modes.All(mode => mode.Index != CurrentlySelectedModeIndex);
		}

		public bool SettingsSupportedByDevice()
		{
			// True when any mode has a Range slider; without a configuration Modes is empty, so
			// the result is false.
			return Modes.Any(mode => mode.Sliders.Any(slider => slider.Type == (int)SliderType.Range));
		}

		public bool FunctionsSupportedByDevice()
		{
			// Deep sleep counts only when the configuration says so; a null configuration makes
			// that part false.
			return Driver.MuteStateSupportedByDevice || Driver.BluetoothEnabledSupportedByDevice || DeviceConfiguration?.DeepSleep == true;
		}

		public bool FunctionsSupportedByMode(int modeIndex)
		{
			return MuteStateSupportedByMode(modeIndex) || BluetoothEnabledSupportedByMode(modeIndex) || SleepModeSupportedByMode(modeIndex);
		}

		public bool MuteStateSupportedByMode(int modeIndex)
		{
			return Driver.MuteStateSupportedByMode(modeIndex);
		}

		public bool BluetoothEnabledSupportedByMode(int modeIndex)
		{
			return Driver.BluetoothEnabledSupportedByMode(modeIndex);
		}

		public bool SleepModeSupportedByMode(int modeIndex)
		{
			return Driver.SleepModeSupportedByMode(modeIndex);
		}

		/// <summary>
		/// True when at least one mode defines at least one state.
		/// </summary>
		public bool StatesSupportedByDevice => Modes.Any(mode => mode.States.Count > 0);

		/// <summary>
		/// Therapy works with the temporary sliders.
		/// </summary>
		public bool TherapySupportedByDevice => Modes.Any(mode => mode.Sliders.Any(slider => slider.Type == (int)SliderType.RangeTemp));

		public bool HeelHeightStateSupportedByDevice => Driver.HeelheightStateSupportedByDevice;

		#endregion

		#region Device operations

		public async Task<bool> SetModeAsync(int modeIndex)
		{
			// The cached index changes only when the device confirms the new mode; a false result
			// leaves the old index.
			var result = await Driver.SetModeAsync(modeIndex, Timeout);
			if (result)
			{
				CurrentlySelectedModeIndex = modeIndex;
			}
			return result;
		}

		public Task GetSliderActualAsync(Slider slider)
		{
			return Driver.GetSliderActualAsync(slider, Timeout);
		}

		public Task<bool> GetSliderAdjustmentAsync(Slider slider)
		{
			return Driver.GetSliderAdjustmentAsync(slider, Timeout);
		}

		public Task<bool> SetSliderAdjustmentAsync(Slider slider, int value)
		{
			return Driver.SetSliderAdjustmentAsync(slider, value, Timeout);
		}

		public Task<bool> GetStatusValueAsync(State state)
		{
			return Driver.GetStatusValueAsync(state, Timeout);
		}

		public Task<bool> ResetStatusValueAsync(State state)
		{
			return Driver.ResetStatusValueAsync(state, Timeout);
		}

		public Task<bool> GetMuteStateAsync()
		{
			return Driver.GetMuteStateAsync(Timeout);
		}

		public Task<bool> ToggleMuteStateAsync()
		{
			return Driver.ToggleMuteStateAsync(Timeout);
		}

		public Task<bool> GetBluetoothEnabledAsync()
		{
			return Driver.GetBluetoothEnabledAsync(Timeout);
		}

		public Task<bool> ToggleBluetoothEnabledAsync()
		{
			return Driver.ToggleBluetoothEnabledAsync(Timeout);
		}

		public Task<bool> DeactivateBluetoothAfterLostConnectionAsync()
		{
			return Driver.DeactivateBluetoothAfterLostConnection(Timeout);
		}

		public Task<bool> ToggleHeelHeightStateAsync()
		{
			return Driver.ToggleHeelheightStateAsync(Timeout);
		}

		public async Task<bool> ActivateDeepSleepModeAsync()
		{
			// The code read from the device is passed back to activate sleep; the flag is saved
			// and the link closed only when activation succeeds.
			var sleepModeCode = await Driver.GetSleepModeCodeAsync(Timeout);
			if (!await Driver.ActivateSleepModeAsync(sleepModeCode, Timeout))
			{
				return false;
			}
			// These deep sleep methods use selectedDevice without a null check, so a device must
			// be selected before they are called.
			selectedDevice.DeepSleepMode = true;
			await deviceDatabaseService.SaveDeviceAsync(selectedDevice);
			await bluetoothService.DisconnectDeviceAsync();
			return true;
		}

		public async Task DeactivateDeepSleepModeAsync()
		{
			// The flag is saved before connecting, so even if the connection fails the device
			// stays marked awake, and a later resume tries again.
			selectedDevice.DeepSleepMode = false;
			await deviceDatabaseService.SaveDeviceAsync(selectedDevice);
			await ConnectSelectedDeviceAsync();
		}

		#endregion

		/// <summary>
		/// Opens the link to the selected device with its token and goes online.
		/// </summary>
		private async Task ConnectSelectedDeviceAsync()
		{
			if (await bluetoothService.ConnectDeviceAsync(selectedDevice))
			{
				await GoOnlineAsync();
			}
		}

		private async Task GoOnlineAsync()
		{
			try
			{
				// A failed mode read is logged, and the app still goes online with the previous
				// mode index.
				CurrentlySelectedModeIndex = await Driver.GetModeAsync(Timeout);
			}
			catch (Exception e)
			{
				trace.LogException(e, LOG_TAG);
			}
			AppIsOnline = true;
			devicePollingService.StartStatusPolling();
		}

		private void BluetoothServiceOnConnectionStateChanged(object sender, BluetoothState state)
		{
			// Only Disconnected acts here; the other states leave polling and AppIsOnline alone,
			// because GoOnlineAsync is what turns them on.
			if (state == BluetoothState.Disconnected)
			{
				devicePollingService.StopStatusPolling();
				AppIsOnline = false;
			}
		}

		private void DevicePollingServiceOnDeviceStateUpdated(object pollingValues)
		{
			var values = (DevicePollingValues)pollingValues;
			// Values with ModeIndex -1 come from connection state changes in the polling service
			// and carry no mode, so they leave the current index as it is.
			if (values.ModeIndex >= 0)
			{
				CurrentlySelectedModeIndex = values.ModeIndex;
			}
		}

		private async void AppLifeCycleServiceOnAppEnteringModeSleep(object sender, EventArgs e)
		{
			try
			{
				// Exceptions are logged here because an async void handler has no caller that
				// could receive them.
				await bluetoothService.DisconnectDeviceAsync();
			}
			catch (Exception exception)
			{
				trace.LogException(exception, LOG_TAG);
			}
		}

		/// <summary>
		/// The selected device is connected again, unless it sleeps.
		/// </summary>
		private async void AppLifeCycleServiceOnAppEnteringModeResume(object sender, EventArgs e)
		{
			try
			{
				// No reconnect happens when no device is selected, when the device is in deep
				// sleep, or when the app is still online.
				if (selectedDevice != null && !selectedDevice.DeepSleepMode && !AppIsOnline)
				{
					await ConnectSelectedDeviceAsync();
				}
			}
			catch (Exception exception)
			{
				trace.LogException(exception, LOG_TAG);
			}
		}
	}
}
