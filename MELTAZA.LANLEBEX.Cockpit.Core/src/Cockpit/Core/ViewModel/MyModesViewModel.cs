using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// The modes of the active device, up to the six tiles of the page, with its current mode
	/// selected; choosing a tile switches the device to that mode.
	/// </summary>
	public class MyModesViewModel : BasicPageViewModel
	{
		private const int MAX_MODES = 6;

		private IList<IMyMode> myModes = new List<IMyMode>();

		public MyModesViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			MyModeSelectedCommand = new RelayCommand<IMyMode>(OnMyModeSelected);
			deviceService.AppIsOnlineStateChanged += DeviceServiceOnAppIsOnlineStateChanged;
			deviceService.CurrentlySelectedModeIndexChanged += DeviceServiceOnCurrentlySelectedModeIndexChanged;
		}

		public IList<IMyMode> MyModes
		{
			get { return myModes; }
			private set { Set(ref myModes, value); }
		}

		/// <summary>
		/// Takes the tile's mode.
		/// </summary>
		public ICommand MyModeSelectedCommand { get; }

		public override async Task OnAppearing()
		{
			await base.OnAppearing();
			MyModes = CreateModes();
		}

		/// <summary>
		/// The modes in the device's order; they can be switched to while the app is online.
		/// </summary>
		private IList<IMyMode> CreateModes()
		{
			var modes = DeviceService.DeviceConfiguration?.Modes?.Values ?? Enumerable.Empty<Mode>();
			return modes.Take(MAX_MODES).Select(mode => (IMyMode)new MyMode(mode.Index, mode.IconIndex, TranslationService.GetRemoteConfigurationTranslationPreset(mode.Name))
			{
				IsAvailable = DeviceService.AppIsOnline,
				Selected = mode.Index == DeviceService.CurrentlySelectedModeIndex
			}).ToList();
		}

		private async void OnMyModeSelected(IMyMode myMode)
		{
			if (myMode == null || !myMode.IsAvailable || myMode.Selected || Busy)
			{
				return;
			}
			Busy = true;
			await RunDeviceCommandAsync(() => DeviceService.SetModeAsync(myMode.Index));
			Busy = false;
		}

		/// <summary>
		/// Online, the device's configuration may be another device's, so the tiles are made anew.
		/// </summary>
		private void DeviceServiceOnAppIsOnlineStateChanged(object sender, bool isOnline)
		{
			MyModes = CreateModes();
		}

		private void DeviceServiceOnCurrentlySelectedModeIndexChanged(object sender, EventArgs e)
		{
			foreach (MyMode myMode in MyModes)
			{
				myMode.Selected = myMode.Index == DeviceService.CurrentlySelectedModeIndex;
			}
		}
	}
}
