/*
 * Gives a page a command that calls the device service's Bluetooth toggle for the active device,
 * with the shared error dialog shown when the device refuses or fails.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// Switches the device's Bluetooth off; the link to the app ends with it.
	/// </summary>
	public class BluetoothDeactivateViewModel : BasicPageViewModel
	{
		public BluetoothDeactivateViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			DeactivateBluetoothCommand = new RelayCommand(OnDeactivateBluetooth);
		}

		public ICommand DeactivateBluetoothCommand { get; }

		private async void OnDeactivateBluetooth()
		{
			// The command is ignored while another one runs or without a device link, so repeated
			// taps don't stack up.
			if (Busy || !AppIsOnline)
			{
				return;
			}
			Busy = true;
			await RunDeviceCommandAsync(DeviceService.ToggleBluetoothEnabledAsync);
			// RunDeviceCommandAsync catches its own exceptions, so Busy is always cleared here.
			Busy = false;
		}
	}
}
