using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using ObteZa.ActivityData.Models;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// The activity page ("ACTIVITY_DATA"): until the active device monitors the user's activity
	/// it offers to start that; then it shows today's activity, read from the device while it is
	/// online, else from the readings kept. Each later reading of the device updates it.
	/// </summary>
	public class ActivityDataViewModel : BasicPageViewModel
	{
		private readonly IActivityDataService activityDataService;
		private bool monitoringActive;
		private ActivityDataModel activityData;

		public ActivityDataViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService, IActivityDataService activityDataService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			this.activityDataService = activityDataService;
			activityDataService.ActivityDataUpdated += (sender, today) => ActivityData = today;
			InitializeActivityDataCommand = new RelayCommand(OnInitializeActivityData);
		}

		/// <summary>
		/// Whether the device monitors the activity; the page offers to start it while not.
		/// </summary>
		public bool MonitoringActive
		{
			get { return monitoringActive; }
			private set { Set(ref monitoringActive, value); }
		}

		/// <summary>
		/// Today's activity; null without readings.
		/// </summary>
		public ActivityDataModel ActivityData
		{
			get { return activityData; }
			private set { Set(ref activityData, value); }
		}

		/// <summary>
		/// Starts the monitoring on the active device.
		/// </summary>
		public ICommand InitializeActivityDataCommand { get; }

		/// <summary>
		/// Offline, the device's monitoring is known from its readings.
		/// </summary>
		public override async Task OnAppearing()
		{
			await base.OnAppearing();
			Busy = true;
			try
			{
				if (AppIsOnline)
				{
					MonitoringActive = await activityDataService.GetMonitoringStartAsync() != null;
					ActivityData = MonitoringActive ? await activityDataService.ReadActivityDataAsync() : null;
				}
				else
				{
					MonitoringActive = await activityDataService.GetLatestLogAsync() != null;
					ActivityData = await activityDataService.GetActivityDataAsync(DateTime.Today, DateTime.Now);
				}
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
			Busy = false;
		}

		private async void OnInitializeActivityData()
		{
			if (Busy)
			{
				return;
			}
			Busy = true;
			if (await RunDeviceCommandAsync(activityDataService.StartActivityMonitoringAsync))
			{
				MonitoringActive = true;
				ActivityData = await activityDataService.GetActivityDataAsync(DateTime.Today, DateTime.Now);
			}
			Busy = false;
		}
	}
}
