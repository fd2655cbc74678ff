using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using DaldeMex.Core.Models;
using MELTAZA.LANLEBEX.Cockpit.Api.EnvironmentModels;
using MELTAZA.LANLEBEX.Cockpit.Api.RestService;
using Newtonsoft.Json;

namespace MELTAZA.LANLEBEX.Cockpit.Api.EnvironmentService
{
    /// <summary>
    /// Asks the environment service which service urls to use. It is called with the API key
    /// alone, before anyone is signed in.
    /// </summary>
    public class EnvironmentService : IEnvironmentService
    {
        private readonly IRestClient restClient;
        private readonly IEnvironmentConfig environmentConfig;

        public EnvironmentService(IRestClientFactory restClientFactory, IEnvironmentConfig environmentConfig)
        {
            this.environmentConfig = environmentConfig;
            restClient = restClientFactory.CreateRestClient();
            restClient.SetUp(environmentConfig.BaseUrl, new Dictionary<string, string> { { "ApiKey-Authorization", environmentConfig.ApiKey } });
        }

        /// <summary>
        /// A failed request gives an empty list.
        /// </summary>
        public async Task<List<string>> GetAvailableEnvironments(AvailableEnvironmentsRequestDto dto)
        {
            RestResponse response = await restClient.PostAsync(environmentConfig.GetAvailableEnvironmentsPath, ToJsonContent(dto));
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<List<string>>(response.Body);
            }
            return new List<string>();
        }

        /// <summary>
        /// A failed request, such as an unknown environment name, gives null.
        /// </summary>
        public async Task<EnvironmentDto> GetEnvironment(EnvironmentRequestDto dto)
        {
            RestResponse response = await restClient.PostAsync(environmentConfig.GetEnvironmentPath, ToJsonContent(dto));
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<EnvironmentDto>(response.Body);
            }
            return null;
        }

        private static StringContent ToJsonContent(object dto)
        {
            return new StringContent(JsonConvert.SerializeObject(dto), Encoding.UTF8, "application/json");
        }
    }
}
