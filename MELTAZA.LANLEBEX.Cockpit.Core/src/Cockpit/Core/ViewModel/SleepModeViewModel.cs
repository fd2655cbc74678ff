using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// Sends the device to deep sleep; the app goes offline with it, and the pages that support
	/// deep sleep offer to wake it (<see cref="BasicPageViewModel.DeepSleepMode"/>).
	/// </summary>
	public class SleepModeViewModel : BasicPageViewModel
	{
		public SleepModeViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			ActivateDeepSleepModeCommand = new RelayCommand(OnActivateDeepSleepMode);
		}

		public ICommand ActivateDeepSleepModeCommand { get; }

		private async void OnActivateDeepSleepMode()
		{
			if (Busy || !AppIsOnline)
			{
				return;
			}
			Busy = true;
			await RunDeviceCommandAsync(DeviceService.ActivateDeepSleepModeAsync);
			Busy = false;
		}
	}
}
