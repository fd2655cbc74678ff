using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// Bound to every page, and the base of the pages' own view models: the busy state, whether
	/// the app is online with the active device, what the polls of the device report, and the
	/// stored devices with the selected one. The device and polling services raise their events
	/// on background threads; the properties are set there, and the pages and bindings move their
	/// handling to the UI thread.
	/// </summary>
	public class BasicPageViewModel : ViewModelBase
	{
		/// <summary>
		/// Battery levels, in percent, at or below which a GeniumX4 reminds of charging; the
		/// polling service warns of the battery from the upper one.
		/// </summary>
		private const int LOWER_GX4_BATTERY_LOW_REMINDER_THRESHOLD = 10;
		internal const int UPPER_GX4_BATTERY_LOW_REMINDER_THRESHOLD = 20;

		private bool busy;
		private string busyText;
		private KindOfBusyState busyState;
		private bool appIsOnline;
		private int batteryPercentage;
		private DeviceStateMessage deviceStateMessage;
		private BluetoothState connectionState;
		private OBDevice selectedDevice;
		private bool deepSleepMode;
		private ObservableCollection<OBDevice> devices = new ObservableCollection<OBDevice>();
		private bool infoBarDetailsHidden;

		public BasicPageViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService)
		{
			DeviceService = deviceService;
			DevicePollingService = devicePollingService;
			DialogService = dialogService;
			TranslationService = translationService;
			appIsOnline = deviceService.AppIsOnline;
			TakePollingValues();
			deviceService.AppIsOnlineStateChanged += DeviceServiceOnAppIsOnlineStateChanged;
			devicePollingService.DeviceStateUpdated += DevicePollingServiceOnDeviceStateUpdated;
			DeviceBarCommand = new RelayCommand(OnDeviceBarCommand);
			RefreshDevices();
		}

		protected ICockpitDeviceService DeviceService { get; }

		protected ICockpitDevicePollingService DevicePollingService { get; }

		protected IOBDialogService DialogService { get; }

		protected ITranslationService TranslationService { get; }

		#region Busy state

		public bool Busy
		{
			get { return busy; }
			set
			{
				if (Set(ref busy, value))
				{
					RaisePropertyChanged(nameof(ViewEnabled));
				}
			}
		}

		public string BusyText
		{
			get { return busyText; }
			set { Set(ref busyText, value); }
		}

		public KindOfBusyState BusyState
		{
			get { return busyState; }
			set { Set(ref busyState, value); }
		}

		/// <summary>
		/// Whether the page's content can be used: while online with the device and not busy.
		/// </summary>
		public virtual bool ViewEnabled => AppIsOnline && !Busy;

		#endregion

		#region Device state

		public bool AppIsOnline
		{
			get { return appIsOnline; }
			private set
			{
				if (Set(ref appIsOnline, value))
				{
					RaisePropertyChanged(nameof(ViewEnabled));
				}
			}
		}

		/// <summary>
		/// -1 until the battery has been read.
		/// </summary>
		public int BatteryPercentage
		{
			get { return batteryPercentage; }
			private set { Set(ref batteryPercentage, value); }
		}

		public DeviceStateMessage DeviceStateMessage
		{
			get { return deviceStateMessage; }
			private set { Set(ref deviceStateMessage, value); }
		}

		public BluetoothState ConnectionState
		{
			get { return connectionState; }
			private set { Set(ref connectionState, value); }
		}

		/// <summary>
		/// The selected device is the device service's own instance, so a change made to it is
		/// seen by the service too.
		/// </summary>
		public OBDevice SelectedDevice
		{
			get { return selectedDevice; }
			private set
			{
				Set(ref selectedDevice, value);
				DeepSleepMode = value?.DeepSleepMode == true;
			}
		}

		/// <summary>
		/// Whether the selected device sleeps; the pages that support it show the way to wake it.
		/// </summary>
		public bool DeepSleepMode
		{
			get { return deepSleepMode; }
			private set { Set(ref deepSleepMode, value); }
		}

		/// <summary>
		/// The stored devices, replaced as a whole when they change.
		/// </summary>
		public ObservableCollection<OBDevice> Devices
		{
			get { return devices; }
			private set { Set(ref devices, value); }
		}

		/// <summary>
		/// Lets the user switch the active device among the stored ones.
		/// </summary>
		public ICommand DeviceBarCommand { get; }

		/// <summary>
		/// Takes the error state and the service due date as the last poll of the device worked
		/// them out; the message stays after the device went offline.
		/// </summary>
		public void CheckDeviceErrorStateAndMaintenance()
		{
			TakePollingValues();
		}

		public bool IsBatteryLevelLessThanOrEqualToLowerGX4BatteryLowReminderThreshold()
		{
			return BatteryPercentage >= 0 && BatteryPercentage <= LOWER_GX4_BATTERY_LOW_REMINDER_THRESHOLD;
		}

		public bool IsBatteryLevelLessThanOrEqualToUpperGX4BatteryLowReminderThreshold()
		{
			return BatteryPercentage >= 0 && BatteryPercentage <= UPPER_GX4_BATTERY_LOW_REMINDER_THRESHOLD;
		}

		/// <summary>
		/// Wakes the selected device from deep sleep and connects to it again.
		/// </summary>
		public async void OnDeactivateDeepSleepModeButtonClicked()
		{
			try
			{
				await DeviceService.DeactivateDeepSleepModeAsync();
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
			DeepSleepMode = SelectedDevice?.DeepSleepMode == true;
		}

		/// <summary>
		/// The info bar offers the component test for a device error. The device stack has no
		/// command that runs one, so the button has nothing to start.
		/// </summary>
		public void PerformComponentTestCommand()
		{
		}

		#endregion

		#region Page life cycle

		/// <summary>
		/// Set by the page: true while the info bar's details are collapsed.
		/// </summary>
		public bool InfoBarDetailsHidden
		{
			get { return infoBarDetailsHidden; }
			set { Set(ref infoBarDetailsHidden, value); }
		}

		/// <summary>
		/// Reads the stored devices and the device state again; a page's view model reads its own
		/// data from the device here.
		/// </summary>
		public virtual async Task OnAppearing()
		{
			AppIsOnline = DeviceService.AppIsOnline;
			TakePollingValues();
			await RefreshDevicesAsync();
		}

		public virtual void OnDisappearing()
		{
		}

		#endregion

		/// <summary>
		/// Runs a device command; when the device refuses it or does not answer, the error dialog
		/// tells the user. Throws nothing, so the commands' handlers can await it.
		/// </summary>
		protected async Task<bool> RunDeviceCommandAsync(Func<Task<bool>> command)
		{
			var done = false;
			try
			{
				done = await command();
				if (!done)
				{
					await DialogService.ShowError(Translate("msg_internal_error"), Translate("lbl_error"), Translate("bt_ok"), null);
				}
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
			return done;
		}

		protected string Translate(string key)
		{
			return TranslationService.TranslateFromAppDb(key);
		}

		protected async Task RefreshDevicesAsync()
		{
			SelectedDevice = await DeviceService.GetSelectedDevice(forceLoadingFromDb: false);
			Devices = new ObservableCollection<OBDevice>(await DeviceService.GetStoredDevicesAsync());
		}

		/// <summary>
		/// Makes the device the active one and reads the page's data anew for it.
		/// </summary>
		protected async Task SwitchDeviceAsync(OBDevice device)
		{
			Busy = true;
			try
			{
				await DeviceService.SetActiveDeviceAsync(device);
			}
			finally
			{
				Busy = false;
			}
			await OnAppearing();
		}

		protected static void TrackAsyncVoidException(Exception e)
		{
			UserMetrics.TrackException(e, new Dictionary<string, string>
			{
				{ "async-void", "ViewModel" }
			});
		}

		private async void RefreshDevices()
		{
			try
			{
				await RefreshDevicesAsync();
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
		}

		private void TakePollingValues()
		{
			BatteryPercentage = DevicePollingService.BatteryPercentage;
			ConnectionState = DevicePollingService.ConnectionState;
			DeviceStateMessage = DevicePollingService.DeviceStateMessage;
		}

		/// <summary>
		/// Going online or offline follows binding, switching, deleting and deep sleep of a
		/// device, so the devices are read again.
		/// </summary>
		private void DeviceServiceOnAppIsOnlineStateChanged(object sender, bool isOnline)
		{
			AppIsOnline = isOnline;
			RefreshDevices();
		}

		private void DevicePollingServiceOnDeviceStateUpdated(object pollingValues)
		{
			var values = (DevicePollingValues)pollingValues;
			BatteryPercentage = values.BatteryPercentage;
			ConnectionState = values.ConnectionState;
			DeviceStateMessage = values.DeviceStateMessage;
		}

		private async void OnDeviceBarCommand()
		{
			try
			{
				if (Devices.Count < 2)
				{
					return;
				}
				var result = await DialogService.ShowSelectionDialog(Devices.ToList(), Translate("bt_component_select"), Translate("bt_ok"),
					Translate("bt_cancel"), Devices.FirstOrDefault(d => d.Address == SelectedDevice?.Address), nameof(OBDevice.CustomName));
				if (result?.SelectedItem is OBDevice device && device.Address != SelectedDevice?.Address)
				{
					await SwitchDeviceAsync(device);
				}
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
		}
	}
}
