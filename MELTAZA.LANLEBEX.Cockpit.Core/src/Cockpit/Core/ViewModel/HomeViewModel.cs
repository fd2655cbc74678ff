/*
 * Gives the welcome page one command, which opens the device binding page through the navigation
 * service; the other services only go to the base page view model.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// The welcome page, shown while no device is bound: it leads to the device binding wizard.
	/// </summary>
	public class HomeViewModel : BasicPageViewModel
	{
		private readonly IOBNavigationService navigationService;

		public HomeViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService, IOBNavigationService navigationService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			this.navigationService = navigationService;
			AddDeviceCommand = new RelayCommand(OnAddDevice);
		}

		public ICommand AddDeviceCommand { get; }

		private void OnAddDevice()
		{
			// The returned task is not awaited, so the command returns before the page change
			// completes.
			navigationService.NavigateTo("DEVICE_BINDING_PAGE");
		}
	}
}
