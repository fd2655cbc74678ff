using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// The stored devices: choosing one makes it the active device; in edit mode choosing one
	/// renames it, and its delete button removes it. New devices are added with the binding
	/// wizard.
	/// </summary>
	public class ManageComponentViewModel : BasicPageViewModel
	{
		private readonly IOBNavigationService navigationService;
		private bool editMode;

		public ManageComponentViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService, IOBNavigationService navigationService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			this.navigationService = navigationService;
			EditModeCommand = new RelayCommand(OnEditMode);
			AddDeviceCommand = new RelayCommand(OnAddDevice);
		}

		/// <summary>
		/// The devices are managed offline too.
		/// </summary>
		public override bool ViewEnabled => !Busy;

		public bool EditMode
		{
			get { return editMode; }
			private set { Set(ref editMode, value); }
		}

		public ICommand EditModeCommand { get; }

		public ICommand AddDeviceCommand { get; }

		public async void DeviceSelected(OBDevice device)
		{
			try
			{
				if (EditMode)
				{
					await RenameDeviceAsync(device);
				}
				else if (device.Address != SelectedDevice?.Address)
				{
					await SwitchDeviceAsync(device);
				}
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
		}

		public async Task DeleteDevice(OBDevice device)
		{
			Busy = true;
			try
			{
				await DeviceService.DeleteDeviceAsync(device);
				await RefreshDevicesAsync();
			}
			finally
			{
				Busy = false;
			}
		}

		public override void OnDisappearing()
		{
			EditMode = false;
		}

		/// <summary>
		/// The selected device is renamed in the device service's own instance, which the menu
		/// shows.
		/// </summary>
		private async Task RenameDeviceAsync(OBDevice device)
		{
			var input = new OBDialogInputViewModel(Translate("title_rename_component"), Translate("lbl_rename_component"), device.CustomName,
				Translate("bt_ok"), Translate("bt_cancel"), name => string.IsNullOrWhiteSpace(name) ? Translate("err_component_name_empty") : null);
			await DialogService.ShowCustomDialogWithViewModel("InputDialog", input);
			if (!input.Confirmed)
			{
				return;
			}
			var renamed = device.Address == SelectedDevice?.Address ? SelectedDevice : device;
			renamed.CustomName = input.Input.Trim();
			await DeviceService.SaveDevice(renamed);
			await RefreshDevicesAsync();
		}

		private void OnEditMode()
		{
			EditMode = !EditMode;
		}

		private void OnAddDevice()
		{
			navigationService.NavigateTo("DEVICE_BINDING_PAGE");
		}
	}
}
