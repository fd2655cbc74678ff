/*
 * Gives EnvironmentService its base url, the two relative paths it posts to and the API key it
 * sets as a default header.
 */
using MELTAZA.LANLEBEX.Cockpit.Api.AuthService;

namespace MELTAZA.LANLEBEX.Cockpit.Api.EnvironmentService
{
    public class EnvironmentConfig : IEnvironmentConfig
    {
        private const string GET_AVAILABLE_ENVIRONMENTS_PATH = "api/v1/environments";
        private const string GET_ENVIRONMENT_PATH = "api/v1/environments/environment";

        public string BaseUrl => ApiUrls.EnvironmentServiceBaseUrl;
        public string GetEnvironmentPath => GET_ENVIRONMENT_PATH;
        public string GetAvailableEnvironmentsPath => GET_AVAILABLE_ENVIRONMENTS_PATH;
        /// <summary>
        /// Each read builds a new provider and reads the setting again.
        /// </summary>
        public string ApiKey => new CockpitApiKeyProvider().GetApiKey();
    }
}
