/*
 * Uploads a device data model to the web service whenever a user logs in, the app comes online
 * with the device, or new activity data arrives. Every trigger funnels into SyncInBackground,
 * which runs SyncAsync and logs any exception. SyncAsync uploads only when the connection manager
 * reports online, a user is logged in and consent has been accepted. It returns false otherwise,
 * or when no model could be built.
 */
using System;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthService;
using MELTAZA.LANLEBEX.Cockpit.Api.DeviceDataService;
using MELTAZA.LANLEBEX.Cockpit.Core.Manager;
using MELTAZA.LANLEBEX.Core.Trace;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// Made when the app starts; it only listens until there is something to upload.
	/// </summary>
	public class WebSyncService : IWebSyncService
	{
		private const string LOG_TAG = nameof(WebSyncService);

		private readonly IDeviceDataService deviceDataService;
		private readonly IDeviceDataHelperService deviceDataHelperService;
		private readonly IAuthService authService;
		private readonly IConnectionManager connectionManager;
		private readonly ITrace trace;

		public WebSyncService(IDeviceDataService deviceDataService, IDeviceDataHelperService deviceDataHelperService, IAuthService authService,
			IConnectionManager connectionManager, ICockpitDeviceService deviceService, IActivityDataService activityDataService, ITrace trace)
		{
			this.deviceDataService = deviceDataService;
			this.deviceDataHelperService = deviceDataHelperService;
			this.authService = authService;
			this.connectionManager = connectionManager;
			this.trace = trace;
			authService.OnUserLogin += () => SyncInBackground();
			// Only a change to online triggers an upload; going offline is ignored.
			deviceService.AppIsOnlineStateChanged += (sender, appIsOnline) =>
			{
				if (appIsOnline)
				{
					SyncInBackground();
				}
			};
			activityDataService.ActivityDataUpdated += (sender, activityData) => SyncInBackground();
		}

		#region IWebSyncService

		public async Task<bool> SyncAsync()
		{
			// The checks short-circuit in order, so login and consent are only queried while
			// online.
			if (!connectionManager.IsOnline || !await authService.CheckIsLoggedIn() || !await deviceDataService.GetHasAcceptedConsentAsync())
			{
				return false;
			}
			var deviceData = await deviceDataHelperService.CreateDeviceDataModelAsync();
			// A null model counts as nothing to upload and returns false without calling the
			// service.
			return deviceData != null && await deviceDataService.CreateDeviceDataAsync(deviceData);
		}

		#endregion

		/// <summary>
		/// The handlers' callers do not wait for the upload, nor see it fail.
		/// </summary>
		private async void SyncInBackground()
		{
			try
			{
				await SyncAsync();
			}
			catch (Exception e)
			{
				trace.LogException(e, LOG_TAG);
			}
		}
	}
}
