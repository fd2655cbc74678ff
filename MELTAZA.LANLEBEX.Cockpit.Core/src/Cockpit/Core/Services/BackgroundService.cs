/*
 * Starts a repeating timer whenever the app starts or resumes, and holds it while the app sleeps.
 * Each tick reads the device's activity data, but only when the features are active and a
 * monitoring start has been recorded. On start and resume, if a country is set, it also
 * reconfigures the API clients and asks the features manager whether activity monitoring is
 * available, then saves any definite answer to the settings. All work started by events goes
 * through RunSafelyAsync, so exceptions are logged instead of leaving the event handlers.
 */
using System;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Cockpit.Core.Manager;
using MELTAZA.LANLEBEX.Core.Timer;
using MELTAZA.LANLEBEX.Core.Trace;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// Made when the app starts. On start and resume it checks the features, once the country is
	/// chosen, and reads the activity data of the device periodically while the app is awake and
	/// the features are offered; the web sync uploads each reading.
	/// </summary>
	public class BackgroundService : IBackgroundService
	{
		private const string LOG_TAG = nameof(BackgroundService);
		/// <summary>
		/// Time between periodic reads: 15 minutes.
		/// </summary>
		private static readonly TimeSpan PERIODIC_WORK_INTERVAL = TimeSpan.FromMinutes(15);

		private readonly ISettingsService settingsService;
		private readonly IFeaturesManager featuresManager;
		private readonly IApiClientConfigurationService apiClientConfigurationService;
		private readonly IActivityDataService activityDataService;
		private readonly IConnectionManager connectionManager;
		private readonly ITrace trace;
		private readonly IMetronome metronome;

		public BackgroundService(ISettingsService settingsService, IFeaturesManager featuresManager, IApiClientConfigurationService apiClientConfigurationService,
			IActivityDataService activityDataService, IConnectionManager connectionManager, ICockpitAppLifeCycleService appLifeCycleService,
			IMetronomeFactory metronomeFactory, ITrace trace)
		{
			this.settingsService = settingsService;
			this.featuresManager = featuresManager;
			this.apiClientConfigurationService = apiClientConfigurationService;
			this.activityDataService = activityDataService;
			this.connectionManager = connectionManager;
			this.trace = trace;
			// Created once, so the Run call on start or resume and the HoldOn call on sleep both
			// act on this one instance.
			metronome = metronomeFactory.Create();
			// The lambda is async void, so wrapping the work in RunSafelyAsync keeps an exception
			// in DoPeriodicWorkAsync from escaping into the timer's event.
			metronome.Elapsing += async (sender, e) => await RunSafelyAsync(DoPeriodicWorkAsync);
			appLifeCycleService.AppEnteringModeStart += AppLifeCycleServiceOnAppEnteringModeAwake;
			appLifeCycleService.AppEnteringModeResume += AppLifeCycleServiceOnAppEnteringModeAwake;
			appLifeCycleService.AppEnteringModeSleep += (sender, e) => metronome.HoldOn();
		}

		#region IBackgroundService

		public async Task CheckActivityMonitoringAvailability()
		{
			// When offline, or when the clients could not be configured, nothing is checked and
			// CpFeaturesActive keeps its stored value.
			if (!connectionManager.IsOnline || !await apiClientConfigurationService.ConfigureApiClientsAsync())
			{
				return;
			}
			var available = await featuresManager.IsActivityMonitoringAvailableAsync(settingsService.SelectedCountryCode);
			// A null answer leaves the flag unchanged; only a definite true or false is saved.
			if (available.HasValue)
			{
				settingsService.CpFeaturesActive = available.Value;
				await settingsService.SaveChangesAsync();
			}
		}

		#endregion

		private async void AppLifeCycleServiceOnAppEnteringModeAwake(object sender, EventArgs e)
		{
			// The timer starts before the country check, so ticks also happen when no country is
			// chosen; DoPeriodicWorkAsync then relies on CpFeaturesActive to skip the read.
			metronome.Run(PERIODIC_WORK_INTERVAL);
			if (!string.IsNullOrEmpty(settingsService.SelectedCountryCode))
			{
				await RunSafelyAsync(CheckActivityMonitoringAvailability);
			}
		}

		private async Task DoPeriodicWorkAsync()
		{
			// Both conditions must hold: the features must be active and a monitoring start must
			// exist; if the start is null, nothing is read.
			if (settingsService.CpFeaturesActive && await activityDataService.GetMonitoringStartAsync() != null)
			{
				await activityDataService.ReadActivityDataAsync();
			}
		}

		/// <summary>
		/// The work runs from events, whose callers do not see it fail.
		/// </summary>
		private async Task RunSafelyAsync(Func<Task> work)
		{
			try
			{
				await work();
			}
			catch (Exception e)
			{
				trace.LogException(e, LOG_TAG);
			}
		}
	}
}
