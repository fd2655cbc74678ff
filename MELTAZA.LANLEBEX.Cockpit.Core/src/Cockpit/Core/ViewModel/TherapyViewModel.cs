/*
 * Shows the RangeTemp sliders of the current mode as switches and lets the user switch all of them
 * off. When the page appears, the sliders are read through
 * SettingsViewModel.ReadCurrentModeSlidersAsync and wrapped in ToggleSliderViewModel. Assigning
 * the list subscribes to each item's PropertyChanged, so CanDisableAllSliders is raised again
 * whenever a slider changes. The disable-all button follows that value.
 */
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
	/// Training: the temporary sliders of the device's current mode, each switched on or off, and
	/// all of them switched off at once.
	/// </summary>
	public class TherapyViewModel : BasicPageViewModel
	{
		private IList<ToggleSliderViewModel> sliders = new List<ToggleSliderViewModel>();

		public TherapyViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			DisableAllSlidersCommand = new RelayCommand(OnDisableAllSliders);
		}

		public IList<ToggleSliderViewModel> Sliders
		{
			get { return sliders; }
			private set
			{
				// Set returns false when the same list is assigned again, so handlers are attached
				// only to a newly assigned list.
				if (Set(ref sliders, value))
				{
					foreach (var slider in value)
					{
						slider.PropertyChanged += (sender, e) => RaisePropertyChanged(nameof(CanDisableAllSliders));
					}
					RaisePropertyChanged(nameof(CanDisableAllSliders));
				}
			}
		}

		public bool CanDisableAllSliders => Sliders.Any(slider => slider.IsToggled);

		public ICommand DisableAllSlidersCommand { get; }

		public override async Task OnAppearing()
		{
			await base.OnAppearing();
			Busy = true;
			try
			{
				var modeSliders = await SettingsViewModel.ReadCurrentModeSlidersAsync(DeviceService, SliderType.RangeTemp);
				Sliders = modeSliders.Select(slider => new ToggleSliderViewModel(slider, DeviceService)).ToList();
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
			finally
			{
				Busy = false;
			}
		}

		private async void OnDisableAllSliders()
		{
			// The toggled sliders are copied into a list first. They are then switched off one
			// after another, each awaited, so the device receives one change at a time while
			// IsToggled values keep changing.
			foreach (var slider in Sliders.Where(s => s.IsToggled).ToList())
			{
				await slider.ToggleAsync(false);
			}
		}
	}
}
