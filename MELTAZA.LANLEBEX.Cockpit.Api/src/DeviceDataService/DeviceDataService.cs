using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using DaldeMex.Core.Models;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthService;
using MELTAZA.LANLEBEX.Cockpit.Api.DeviceDataModels;
using MELTAZA.LANLEBEX.Cockpit.Api.RestService;
using MELTAZA.LANLEBEX.Cockpit.Api.Utility;
using Newtonsoft.Json;

namespace MELTAZA.LANLEBEX.Cockpit.Api.DeviceDataService
{
    /// <summary>
    /// Uploads device records and keeps the user's consent to it, as the signed-in user: every
    /// call carries the access token from the auth service, which refreshes it when needed.
    /// </summary>
    public class DeviceDataService : BaseApiClient, IDeviceDataService
    {
        private readonly IDeviceDataServiceConfig deviceDataServiceConfig;
        private readonly IAuthService authService;

        public DeviceDataService(IRestClientFactory restClientFactory, IDeviceDataServiceConfig deviceDataServiceConfig, IAuthService authService) : base(restClientFactory)
        {
            this.deviceDataServiceConfig = deviceDataServiceConfig;
            this.authService = authService;
            restClient.SetUp(deviceDataServiceConfig.BaseUrl);
        }

        public async Task<bool> CreateDeviceDataAsync(DeviceDataModel dto)
        {
            var content = new StringContent(JsonConvert.SerializeObject(dto), Encoding.UTF8, "application/json");
            RestResponse response = await restClient.PostAsync(deviceDataServiceConfig.CreateDeviceDataPath, content, await BuildAuthHeaderAsync());
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// A failed request counts as not accepted.
        /// </summary>
        public async Task<bool> GetHasAcceptedConsentAsync()
        {
            RestResponse response = await restClient.GetAsync(deviceDataServiceConfig.GetHasConsentPath, await BuildAuthHeaderAsync());
            return response.IsSuccessStatusCode && JsonConvert.DeserializeObject<bool>(response.Body);
        }

        public async Task<bool> AcceptConsentAsync()
        {
            RestResponse response = await restClient.PostAsync(deviceDataServiceConfig.AcceptConsentPath, null, await BuildAuthHeaderAsync());
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The consent text, or null when there is none in that language.
        /// </summary>
        public async Task<string> GetConsentForLanguageAsync(string language)
        {
            RestResponse response = await restClient.GetAsync(deviceDataServiceConfig.GetConsentForLanguagePath.Replace("{language}", language), await BuildAuthHeaderAsync());
            return response.IsSuccessStatusCode ? response.Body : null;
        }

        private async Task<Dictionary<string, string>> BuildAuthHeaderAsync()
        {
            return HttpUtility.BuildAuthHeader(await authService.GetAccessToken());
        }
    }
}
