using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// Sets the heel height: the user stands upright in the shoe and the device measures it. The
	/// page keeps the user on it while the measuring runs.
	/// </summary>
	public class HeelHeightViewModel : BasicPageViewModel
	{
		private bool measuringActive;

		public HeelHeightViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			SetHeelHeightCommand = new RelayCommand(OnSetHeelHeight);
		}

		public bool MeasuringActive
		{
			get { return measuringActive; }
			private set { Set(ref measuringActive, value); }
		}

		/// <summary>
		/// Has the device measure the heel height; the device answers once it has.
		/// </summary>
		public ICommand SetHeelHeightCommand { get; }

		private async void OnSetHeelHeight()
		{
			if (MeasuringActive || !AppIsOnline)
			{
				return;
			}
			MeasuringActive = true;
			await RunDeviceCommandAsync(DeviceService.ToggleHeelHeightStateAsync);
			MeasuringActive = false;
		}
	}
}
