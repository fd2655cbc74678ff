/*
 * Each time the page appears, reads the selected mode from the device service and asks whether
 * that mode supports each function, so the page shows only those functions. The mute state is then
 * read from the device only when muting is supported and the app is online, with Busy set during
 * the read. Opening a function hands its page key to navigation.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel.FunctionView
{
	/// <summary>
	/// The functions the device's current mode offers (mute, Bluetooth deactivation, deep sleep),
	/// each opening its page, and the mute state read from the device.
	/// </summary>
	public class FunctionsViewModel : BasicPageViewModel
	{
		private readonly IOBNavigationService navigationService;
		private bool muteStateSupported;
		private bool bluetoothDeactivateSupported;
		private bool sleepModeSupported;
		private bool isMuted;

		public FunctionsViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService, IOBNavigationService navigationService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			this.navigationService = navigationService;
			OpenFunctionCommand = new RelayCommand<string>(OnOpenFunction);
		}

		public bool MuteStateSupported
		{
			get { return muteStateSupported; }
			private set { Set(ref muteStateSupported, value); }
		}

		public bool BluetoothDeactivateSupported
		{
			get { return bluetoothDeactivateSupported; }
			private set { Set(ref bluetoothDeactivateSupported, value); }
		}

		public bool SleepModeSupported
		{
			get { return sleepModeSupported; }
			private set { Set(ref sleepModeSupported, value); }
		}

		public bool IsMuted
		{
			get { return isMuted; }
			private set { Set(ref isMuted, value); }
		}

		/// <summary>
		/// Opens the function's page, given by its key: MUTE_PAGE, BLUETOOTH_DEACTIVATE_PAGE or
		/// DEEP_SLEEP_PAGE.
		/// </summary>
		public ICommand OpenFunctionCommand { get; }

		public override async Task OnAppearing()
		{
			await base.OnAppearing();
			// The index is read once, so all three support checks use the same mode.
			var modeIndex = DeviceService.CurrentlySelectedModeIndex;
			MuteStateSupported = DeviceService.MuteStateSupportedByMode(modeIndex);
			BluetoothDeactivateSupported = DeviceService.BluetoothEnabledSupportedByMode(modeIndex);
			SleepModeSupported = DeviceService.SleepModeSupportedByMode(modeIndex);
			// When the read is skipped, IsMuted keeps whatever value an earlier appearing left.
			if (!MuteStateSupported || !AppIsOnline)
			{
				return;
			}
			Busy = true;
			try
			{
				IsMuted = await DeviceService.GetMuteStateAsync();
			}
			catch (Exception e)
			{
				// After a failed read, IsMuted keeps its last value. The finally block clears Busy
				// whether the read succeeds or fails.
				TrackAsyncVoidException(e);
			}
			finally
			{
				Busy = false;
			}
		}

		private void OnOpenFunction(string pageKey)
		{
			navigationService.NavigateTo(pageKey);
		}
	}
}
