using System;
using System.Threading;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.DeviceRemoting.ViennaRemoting;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE
{
    /// <summary>
    /// Interface for the UNE device driver implementation
    /// </summary>
    public interface IUneDeviceDriver : IViennaDevice
    {
        /// <summary>
        /// Returns the amount of saved xml strings in the device
        /// </summary>
        /// <returns></returns>
        Task<int> GetRemoteXmlCount(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Requests the password required to authenticate against protected devices
        /// </summary>
        /// <returns></returns>
        Task<byte[]> RequestPasswordAsync(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Authenticates against protected devices.
        /// </summary>
        /// <returns></returns>
        Task<bool> AuthenticateAsync(byte[] password, TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Loads the <see cref="UneDevice"/> configuration object.
        /// </summary>
        /// <returns>New <see cref="UneDevice"/>.</returns>
        Task<UneDevice> LoadDeviceConfigAsync(Action<double> progress, TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Returns the current value of the device's mode.
        /// </summary>
        /// <returns>Setup's current value (>= 0)</returns>
        Task<int> GetModeAsync(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Set a setup.
        /// </summary>
        Task<bool> SetModeAsync(int index, TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Returns a slider's actual value.
        /// </summary>
        /// <returns></returns>
        Task<int> GetSliderActualAsync(Slider slider, TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Returns a slider's adjustment.
        /// </summary>
        /// <returns></returns>
        Task<bool> GetSliderAdjustmentAsync(Slider slider, TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Updates a slider's adjustment.
        /// </summary>
        /// <returns></returns>
        Task<bool> SetSliderAdjustmentAsync(Slider slider, int value, TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Wrapper to the SetXmlCommand, calls the device to configure from an xml command string
        /// </summary>
        /// <returns></returns>
        UneDevice SetDeviceConfigFromXML(string xml1, string xml2, string xmlSliders);

        /// <summary>
        /// Returns device's mute state.
        /// </summary>
        /// <returns>Mute state's current value</returns>
        Task<bool> GetMuteStateAsync(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Toggles device's mute state.
        /// </summary>
        Task<bool> ToggleMuteStateAsync(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Toggles device's heelheight state.
        /// </summary>
        Task<bool> ToggleHeelheightStateAsync(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Toggles device's bluetooth state.
        /// </summary>
        Task<bool> ToggleBluetoothEnabledAsync(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Returns setup's status value
        /// </summary>
        /// <returns>Setup's status value</returns>
        Task<bool> GetStatusValueAsync(State state, TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Resets setup's status value.
        /// </summary>
        Task<bool> ResetStatusValueAsync(State state, TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Returns device's sleep mode code.
        /// </summary>
        /// <returns>Sleep mode code</returns>
        Task<byte> GetSleepModeCodeAsync(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));
        
        /// <summary>
        /// Reads the device's bluetooth state.
        /// </summary>
        Task<bool> GetBluetoothEnabledAsync(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Turn off the OLED display and Bluetooth. Timeout knob orientation.
        /// </summary>
        Task<bool> ActivateSleepModeAsync(byte sleepModeCode, TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Turn off the OLED display after 15s and Bluetooth if Bluetooth is not connected. Knob is horizontal.
        /// </summary>
        Task<bool> DeactivateBluetoothAfterLostConnection(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Beeps shortly. Used physically to test speaker in factory setup.
        /// </summary>
        Task<bool> BeepForSetup(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Audible Bluetooth connect command.
        /// </summary>
        Task<bool> BeepForReconnect(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the device's battery percentage.
        /// </summary>
        /// <returns>Battery percentage</returns>
        Task<int> GetBatteryPercentageAsync(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the device's current charging state.
        /// </summary>
        /// <returns></returns>
        Task<DeviceChargingCommandResult> GetDeviceChargingAsync(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// These checks take a mode index and are answered without a device round trip, because
        /// they return a plain bool rather than a task.
        /// </summary>
        bool MuteStateSupportedByMode(int modeIndex);
        bool SleepModeSupportedByMode(int modeIndex);
        bool BluetoothEnabledSupportedByMode(int modeIndex);
        /// <summary>
        /// Feature flags for the whole device, as opposed to the per-mode checks above.
        /// </summary>
        bool MuteStateSupportedByDevice { get; }
        bool BluetoothEnabledSupportedByDevice { get; }
        bool HeelheightStateSupportedByDevice { get; }
        /// <summary>
        /// Reports whether AuthenticateAsync has succeeded for this driver.
        /// </summary>
        bool IsAuthenticated { get; }
        /// <summary>
        /// The configuration object produced by LoadDeviceConfigAsync or SetDeviceConfigFromXML.
        /// </summary>
        UneDevice DriverConfig { get; set; }

        /// <summary>
        /// Reads the next service datetime state
        /// </summary>
        /// <returns></returns>
        Task<DateTime> NextServiceDateReadAsync(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Returns device's firmware version.
        /// </summary>
        /// <returns></returns>
        Task<string> FirmwareVersionReadAsync(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Returns device's installed rule set version.
        /// </summary>
        /// <returns></returns>
        Task<string> RulesetVersionReadAsync(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Returns the error state and operating state parsed from the "bs" reply.
        /// </summary>
        Task<OperatingState> GetOperatingStateAsync(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Callers should check this before calling GetOperatingStateAsync.
        /// </summary>
        bool IsOperatingStateSupported { get; }

        /// <summary>
        /// "uA" 01 with the selector: 0 reads when the device started its activity monitoring, 1
        /// starts it now. The device answers with an error while monitoring has not started.
        /// </summary>
        Task<DateTime> GetActivityMonitoringStartTimeAsync(byte command, TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Reads one of the device's activity counters by its index.
        /// </summary>
        Task<uint> GetActivityCounterAsync(byte counterIndex, TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

    }
}
