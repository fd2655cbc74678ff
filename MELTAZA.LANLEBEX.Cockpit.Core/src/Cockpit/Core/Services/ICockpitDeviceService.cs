using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The stored devices and the active one: which is selected, whether the app is online with
	/// it, its current mode and what the device and its modes support, and the device
	/// operations of the device pages. The events come from background threads.
	/// </summary>
	public interface ICockpitDeviceService
	{
		/// <summary>
		/// True while the active device is connected and authenticated.
		/// </summary>
		bool AppIsOnline { get; }

		event EventHandler<bool> AppIsOnlineStateChanged;

		/// <summary>
		/// The active device's current mode, -1 until it has been read.
		/// </summary>
		int CurrentlySelectedModeIndex { get; }

		event EventHandler CurrentlySelectedModeIndexChanged;

		/// <summary>
		/// The active device's configuration (modes, sliders, states), also while offline; null
		/// without an active device.
		/// </summary>
		UneDevice DeviceConfiguration { get; }

		#region Stored devices

		/// <summary>
		/// The selected device, from the database when forced or not read yet; null if none.
		/// </summary>
		Task<OBDevice> GetSelectedDevice(bool forceLoadingFromDb);

		Task<List<OBDevice>> GetStoredDevicesAsync();

		/// <summary>
		/// Stores the device as the selected one and connects to it, unless the link is already
		/// open to it or it sleeps; completes when the app is online with it or the connection
		/// failed.
		/// </summary>
		Task SetActiveDeviceAsync(OBDevice device);

		Task SaveDevice(OBDevice device);

		/// <summary>
		/// Removes the device; the active device is disconnected first.
		/// </summary>
		Task DeleteDeviceAsync(OBDevice device);

		#endregion

		#region What the device supports

		/// <summary>
		/// True when the device's current mode is none of its configured modes: the device fell
		/// back to its safety mode.
		/// </summary>
		bool CurrentModeIsSafetyMode();

		bool SettingsSupportedByDevice();

		bool FunctionsSupportedByDevice();

		bool FunctionsSupportedByMode(int modeIndex);

		bool MuteStateSupportedByMode(int modeIndex);

		bool BluetoothEnabledSupportedByMode(int modeIndex);

		bool SleepModeSupportedByMode(int modeIndex);

		bool StatesSupportedByDevice { get; }

		bool TherapySupportedByDevice { get; }

		bool HeelHeightStateSupportedByDevice { get; }

		#endregion

		#region Device operations

		Task<bool> SetModeAsync(int modeIndex);

		/// <summary>
		/// Reads the slider's actual value into <see cref="Slider.Act"/>.
		/// </summary>
		Task GetSliderActualAsync(Slider slider);

		/// <summary>
		/// Reads the slider's adjustment into <see cref="Slider.Adj"/>.
		/// </summary>
		Task<bool> GetSliderAdjustmentAsync(Slider slider);

		Task<bool> SetSliderAdjustmentAsync(Slider slider, int value);

		/// <summary>
		/// Reads the state's value; <see cref="State.ToString"/> shows it.
		/// </summary>
		Task<bool> GetStatusValueAsync(State state);

		Task<bool> ResetStatusValueAsync(State state);

		Task<bool> GetMuteStateAsync();

		Task<bool> ToggleMuteStateAsync();

		Task<bool> GetBluetoothEnabledAsync();

		Task<bool> ToggleBluetoothEnabledAsync();

		Task<bool> DeactivateBluetoothAfterLostConnectionAsync();

		Task<bool> ToggleHeelHeightStateAsync();

		/// <summary>
		/// Sends the device to deep sleep and marks it so; the app goes offline with it.
		/// </summary>
		Task<bool> ActivateDeepSleepModeAsync();

		/// <summary>
		/// Clears the deep sleep mark and connects to the device again.
		/// </summary>
		Task DeactivateDeepSleepModeAsync();

		#endregion
	}
}
