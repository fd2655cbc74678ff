/*
 * Shows the device's mute state and toggles it. The state is read when the page appears, and read
 * again after each toggle. Toggling does nothing while busy or offline, and Busy stays set across
 * both the toggle and the read that follows it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// Mutes the device's signals or turns them on again.
	/// </summary>
	public class MuteStateViewModel : BasicPageViewModel
	{
		private bool isMuted;

		public MuteStateViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			MuteStateCommand = new RelayCommand(OnMuteState);
		}

		public bool IsMuted
		{
			get { return isMuted; }
			private set { Set(ref isMuted, value); }
		}

		/// <summary>
		/// Toggles the device's mute state.
		/// </summary>
		public ICommand MuteStateCommand { get; }

		public override async Task OnAppearing()
		{
			await base.OnAppearing();
			await ReadMuteStateAsync();
		}

		private async void OnMuteState()
		{
			if (Busy || !AppIsOnline)
			{
				return;
			}
			Busy = true;
			// The state is read again only when RunDeviceCommandAsync returns true, so a toggle
			// that did not succeed leaves IsMuted as last read.
			if (await RunDeviceCommandAsync(DeviceService.ToggleMuteStateAsync))
			{
				await ReadMuteStateAsync();
			}
			Busy = false;
		}

		private async Task ReadMuteStateAsync()
		{
			try
			{
				IsMuted = await DeviceService.GetMuteStateAsync();
			}
			catch (Exception e)
			{
				// A failed read keeps the previous IsMuted; the error is only tracked.
				TrackAsyncVoidException(e);
			}
		}
	}
}
