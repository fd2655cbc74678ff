/*
 * Builds an upload record of the active device. It combines the stored device's identity, versions
 * and service date; battery and error state read through the Bluetooth driver; the current mode
 * and sliders from the device service's configuration; and the counter and timer of the newest
 * activity log. It returns null without a selected device or while the app is offline, so the
 * driver is queried only while online.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Cockpit.Api.DeviceDataModels;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// Takes the record's values from the stored device, its configuration and the device itself.
	/// </summary>
	public class DeviceDataHelperService : IDeviceDataHelperService
	{
		private readonly ICockpitDeviceService deviceService;
		private readonly ICockpitBluetoothService bluetoothService;
		private readonly IActivityDataService activityDataService;

		public DeviceDataHelperService(ICockpitDeviceService deviceService, ICockpitBluetoothService bluetoothService, IActivityDataService activityDataService)
		{
			this.deviceService = deviceService;
			this.bluetoothService = bluetoothService;
			this.activityDataService = activityDataService;
		}

		#region IDeviceDataHelperService

		public async Task<DeviceDataModel> CreateDeviceDataModelAsync()
		{
			// Uses the already loaded selected device where there is one, instead of rereading the
			// database.
			var device = await deviceService.GetSelectedDevice(forceLoadingFromDb: false);
			if (device == null || !deviceService.AppIsOnline)
			{
				return null;
			}
			var driver = bluetoothService.DeviceDriver;
			// Both driver reads below share this timeout.
			var timeout = CockpitBluetoothService.CommandTimeout;
			var configuration = deviceService.DeviceConfiguration;
			// DeviceId and SerialNumber both carry the serial number. ServiceDue compares dates
			// only, so a service date of today counts as due. ErrorCode is 0 when the driver
			// cannot report an operating state. Slider is null when there is no configuration or
			// it has no sliders.
			var model = new DeviceDataModel
			{
				DeviceId = device.SerialNumber,
				SerialNumber = device.SerialNumber,
				CreationDate = DateTime.Now,
				MacAddress = device.Address,
				CustomName = device.CustomName,
				ProductName = device.UneDeviceType.ToString(),
				FirmwareVersion = device.FirmwareVersion,
				RulesetVersion = device.RulesetVersion,
				NextServiceDate = device.NextService,
				ServiceDue = device.NextService.Date <= DateTime.Today,
				BatteryPercentage = await driver.GetBatteryPercentageAsync(timeout),
				CurrentModeIndex = deviceService.CurrentlySelectedModeIndex,
				ErrorCode = driver.IsOperatingStateSupported ? (int)(await driver.GetOperatingStateAsync(timeout)).ErrorState : 0,
				Slider = configuration?.AllSliders?.Values.Select(slider => new DeviceSliderModel
				{
					Index = slider.Index, Modifiable = slider.Modifiable, Code = slider.Code, Type = slider.Type, Low = slider.Low, Hig = slider.Hig,
					Min = slider.Min, Max = slider.Max, Stp = slider.Stp, Act = slider.Act, Adj = slider.Adj
				}).ToList()
			};
			// CurrentModeName stays unset when the index is -1 (not read yet) or is not one of the
			// configured modes.
			if (configuration?.Modes != null && configuration.Modes.TryGetValue(model.CurrentModeIndex, out var mode))
			{
				model.CurrentModeName = mode.Name;
			}
			var log = await activityDataService.GetLatestLogAsync();
			// Without any kept reading, Counter and Timer keep their defaults.
			if (log != null)
			{
				var activityData = log.ToRawActivityData();
				model.Counter = activityData.Counter;
				model.Timer = activityData.Timer;
			}
			return model;
		}

		#endregion
	}
}
