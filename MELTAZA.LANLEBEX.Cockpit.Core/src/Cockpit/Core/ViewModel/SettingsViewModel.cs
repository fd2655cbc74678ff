using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// The settings of the device's current mode: its range sliders, read from the device when
	/// the page appears.
	/// </summary>
	public class SettingsViewModel : BasicPageViewModel
	{
		private IList<SliderViewModel> sliders = new List<SliderViewModel>();

		public SettingsViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
		}

		public IList<SliderViewModel> Sliders
		{
			get { return sliders; }
			private set { Set(ref sliders, value); }
		}

		public override async Task OnAppearing()
		{
			await base.OnAppearing();
			Busy = true;
			try
			{
				var modeSliders = await ReadCurrentModeSlidersAsync(DeviceService, SliderType.Range);
				Sliders = modeSliders.Select(slider => new SliderViewModel(slider, DeviceService)).ToList();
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

		/// <summary>
		/// The current mode's sliders of the type, with their actual values and adjustments as the
		/// device reports them; none while offline or in the safety mode.
		/// </summary>
		internal static async Task<List<Slider>> ReadCurrentModeSlidersAsync(ICockpitDeviceService deviceService, SliderType type)
		{
			var result = new List<Slider>();
			Mode mode = null;
			if (!deviceService.AppIsOnline || deviceService.DeviceConfiguration?.Modes?.TryGetValue(deviceService.CurrentlySelectedModeIndex, out mode) != true)
			{
				return result;
			}
			foreach (var slider in mode.Sliders.Where(s => s.Type == (int)type))
			{
				await deviceService.GetSliderActualAsync(slider);
				await deviceService.GetSliderAdjustmentAsync(slider);
				result.Add(slider);
			}
			return result;
		}
	}
}
