using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// A setting of the device's current mode: the slider's range, its actual value, and the
	/// adjustment the user makes to it as an offset from the actual value, within the slider's
	/// low and high offsets and its range, in whole steps. Each change is written to the device.
	/// </summary>
	public class SliderViewModel : ViewModelBase
	{
		private readonly Slider slider;
		private readonly ICockpitDeviceService deviceService;
		private int adjustedMarkerOffset;
		private bool busy;

		public SliderViewModel(Slider slider, ICockpitDeviceService deviceService)
		{
			this.slider = slider;
			this.deviceService = deviceService;
			adjustedMarkerOffset = slider.Adj;
			IncreaseCommand = new RelayCommand(OnIncrease, () => CanAdjustTo(slider.Adj + slider.Stp), keepTargetAlive: true);
			DecreaseCommand = new RelayCommand(OnDecrease, () => CanAdjustTo(slider.Adj - slider.Stp), keepTargetAlive: true);
			ResetCommand = new RelayCommand(OnReset, () => !Busy && slider.Adj != 0, keepTargetAlive: true);
		}

		public string Title => slider.Name;

		public string Code => slider.Code;

		public string MinLabel => slider.MinLabel;

		public string MaxLabel => slider.MaxLabel;

		public int RangeMin => slider.Min;

		public int RangeMax => slider.Max;

		public int LowOffset => slider.Low;

		public int HighOffset => slider.Hig;

		public int Step => slider.Stp;

		public int ActualMarkerOffset => slider.Act;

		/// <summary>
		/// A slider without room between its offsets cannot be adjusted.
		/// </summary>
		public bool IsEnabled => slider.Low < slider.Hig;

		/// <summary>
		/// The device reports an actual value outside the slider's range; the slider is not shown.
		/// </summary>
		public bool IsOutOfBounds => slider.Act < slider.Min || slider.Act > slider.Max;

		/// <summary>
		/// The settings view binds it both ways, so its setter is public.
		/// </summary>
		public int AdjustedMarkerOffset
		{
			get { return adjustedMarkerOffset; }
			set { Set(ref adjustedMarkerOffset, value); }
		}

		/// <summary>
		/// True while a change is written to the device.
		/// </summary>
		public bool Busy
		{
			get { return busy; }
			private set { Set(ref busy, value); }
		}

		public RelayCommand IncreaseCommand { get; }

		public RelayCommand DecreaseCommand { get; }

		/// <summary>
		/// Takes the adjustment back to the actual value.
		/// </summary>
		public RelayCommand ResetCommand { get; }

		private bool CanAdjustTo(int adjustment)
		{
			var value = slider.Act + adjustment;
			return !Busy && adjustment >= slider.Low && adjustment <= slider.Hig && value >= slider.Min && value <= slider.Max;
		}

		private void OnIncrease()
		{
			AdjustAsync(slider.Adj + slider.Stp);
		}

		private void OnDecrease()
		{
			AdjustAsync(slider.Adj - slider.Stp);
		}

		private void OnReset()
		{
			AdjustAsync(0);
		}

		/// <summary>
		/// The slider keeps its adjustment when the device refuses the new one.
		/// </summary>
		private async void AdjustAsync(int adjustment)
		{
			Busy = true;
			RaiseCanExecuteChanged();
			try
			{
				await deviceService.SetSliderAdjustmentAsync(slider, adjustment);
			}
			catch (Exception e)
			{
				UserMetrics.TrackException(e, new Dictionary<string, string> { { "async-void", nameof(SliderViewModel) } });
			}
			AdjustedMarkerOffset = slider.Adj;
			Busy = false;
			RaiseCanExecuteChanged();
		}

		private void RaiseCanExecuteChanged()
		{
			IncreaseCommand.RaiseCanExecuteChanged();
			DecreaseCommand.RaiseCanExecuteChanged();
			ResetCommand.RaiseCanExecuteChanged();
		}
	}
}
