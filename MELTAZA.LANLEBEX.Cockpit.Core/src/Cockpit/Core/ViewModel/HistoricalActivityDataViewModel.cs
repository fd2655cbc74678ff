using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using ObteZa.ActivityData.Models;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// The activity of the selected device's last days, day by day, from the readings kept.
	/// </summary>
	public class HistoricalActivityDataViewModel : BasicPageViewModel
	{
		private const int HISTORY_DAYS = 7;

		private readonly IActivityDataService activityDataService;
		private ActivityDataModel activityData;

		public HistoricalActivityDataViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService, IActivityDataService activityDataService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			this.activityDataService = activityDataService;
		}

		/// <summary>
		/// The totals and averages of the days; null without readings.
		/// </summary>
		public ActivityDataModel ActivityData
		{
			get { return activityData; }
			private set
			{
				Set(ref activityData, value);
				RaisePropertyChanged(nameof(Entries));
			}
		}

		/// <summary>
		/// The days with their activity, empty without readings.
		/// </summary>
		public List<ActivityDataEntry> Entries => ActivityData?.Entries ?? new List<ActivityDataEntry>();

		public override async Task OnAppearing()
		{
			await base.OnAppearing();
			try
			{
				ActivityData = await activityDataService.GetActivityDataAsync(DateTime.Today.AddDays(1 - HISTORY_DAYS), DateTime.Now);
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
		}
	}
}
