/*
 * Asks the environment service which environments exist for this app name and version, fetches the
 * details of the first one, and points the auth, device data and consent clients at that
 * environment's base urls. It returns false without touching any client when the list is empty,
 * the details come back null, or an HTTP request fails. It returns true only after all three
 * clients have been reconfigured, so a caller can take true to mean that every client now uses the
 * same environment.
 */
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using DaldeMex.ConsentService;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthService;
using MELTAZA.LANLEBEX.Cockpit.Api.DeviceDataService;
using MELTAZA.LANLEBEX.Cockpit.Api.EnvironmentModels;
using MELTAZA.LANLEBEX.Cockpit.Api.EnvironmentService;
using MELTAZA.LANLEBEX.Core.Trace;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The environment service names the environments it offers this app version; the first one
	/// gives the service urls.
	/// </summary>
	public class ApiClientConfigurationService : IApiClientConfigurationService
	{
		private const string LOG_TAG = nameof(ApiClientConfigurationService);
		/// <summary>
		/// Sent with the device's version in both requests, so the answers depend on this name and
		/// that version.
		/// </summary>
		private const string APP_NAME = "Cockpit";

		private readonly IEnvironmentService environmentService;
		private readonly IAuthService authService;
		private readonly IDeviceDataService deviceDataService;
		private readonly IConsentApiClient consentApiClient;
		private readonly IDeviceInformationService deviceInformationService;
		private readonly ITrace trace;

		public ApiClientConfigurationService(IEnvironmentService environmentService, IAuthService authService, IDeviceDataService deviceDataService,
			IConsentApiClient consentApiClient, IDeviceInformationService deviceInformationService, ITrace trace)
		{
			this.environmentService = environmentService;
			this.authService = authService;
			this.deviceDataService = deviceDataService;
			this.consentApiClient = consentApiClient;
			this.deviceInformationService = deviceInformationService;
			this.trace = trace;
		}

		#region IApiClientConfigurationService

		public async Task<bool> ConfigureApiClientsAsync()
		{
			EnvironmentDto environment;
			try
			{
				var environments = await environmentService.GetAvailableEnvironments(new AvailableEnvironmentsRequestDto
				{
					AppName = APP_NAME, AppVersion = deviceInformationService.Version
				});
				// An empty list means nothing is offered for this app version; the clients are
				// left untouched and the caller gets false.
				if (!environments.Any())
				{
					return false;
				}
				// Only the first environment in the list is used: with the list ["A", "B"], the
				// details of "A" are requested and "B" is ignored.
				environment = await environmentService.GetEnvironment(new EnvironmentRequestDto
				{
					AppName = APP_NAME, AppVersion = deviceInformationService.Version, Environment = environments.First()
				});
			}
			catch (HttpRequestException e)
			{
				// Only HttpRequestException is caught and logged here; any other exception from
				// either request reaches the caller.
				trace.LogException(e, LOG_TAG);
				return false;
			}
			// A null answer is handled like an empty list, and nothing is reconfigured.
			if (environment == null)
			{
				return false;
			}
			// Reached only after both requests have succeeded, so all three clients get their urls
			// from one environment.
			authService.ReConfigure(environment.AuthServiceBaseUrl);
			deviceDataService.ReConfigure(environment.DeviceDataServiceBaseUrl);
			consentApiClient.ForceNewHttpClient(environment.ConsentServiceBaseUrl);
			return true;
		}

		#endregion
	}
}
