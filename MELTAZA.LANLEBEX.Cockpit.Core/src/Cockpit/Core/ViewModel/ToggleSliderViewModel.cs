using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// A temporary slider of the device's current mode, used for training: switched on, it is
	/// adjusted by its high offset; switched off, its adjustment goes back to none. Each switch is
	/// written to the device.
	/// </summary>
	public class ToggleSliderViewModel : ViewModelBase
	{
		private readonly Slider slider;
		private readonly ICockpitDeviceService deviceService;
		private bool isToggled;

		public ToggleSliderViewModel(Slider slider, ICockpitDeviceService deviceService)
		{
			this.slider = slider;
			this.deviceService = deviceService;
			isToggled = slider.Adj != 0;
		}

		public string Title => slider.Name;

		/// <summary>
		/// The device reports an actual value outside the slider's range; the slider is not shown.
		/// </summary>
		public bool IsOutOfBounds => slider.Act < slider.Min || slider.Act > slider.Max;

		/// <summary>
		/// Set by the switch; it turns back when the device refuses the change.
		/// </summary>
		public bool IsToggled
		{
			get { return isToggled; }
			set
			{
				if (isToggled != value)
				{
					_ = ToggleAsync(value);
				}
			}
		}

		internal async Task ToggleAsync(bool toggled)
		{
			Set(ref isToggled, toggled, nameof(IsToggled));
			try
			{
				await deviceService.SetSliderAdjustmentAsync(slider, toggled ? slider.Hig : 0);
			}
			catch (Exception e)
			{
				UserMetrics.TrackException(e, new Dictionary<string, string> { { "async-void", nameof(ToggleSliderViewModel) } });
			}
			Set(ref isToggled, slider.Adj != 0, nameof(IsToggled));
		}
	}
}
