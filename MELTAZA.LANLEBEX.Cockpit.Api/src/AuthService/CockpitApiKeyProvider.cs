using System;
using ObteZa.Core.Services;

namespace MELTAZA.LANLEBEX.Cockpit.Api.AuthService
{
    /// <summary>
    /// The API key the app sends to the consent and environment services, read from the
    /// COCKPIT_API_KEY setting (an environment variable); the local backend stand-in expects the
    /// same default. One key serves every API.
    /// </summary>
    public class CockpitApiKeyProvider : IApiKeyProvider
    {
        public const string API_KEY_SETTING = "COCKPIT_API_KEY";
        private const string DEFAULT_API_KEY = "cockpit-local-api-key";

        public string GetApiKey(string apiName = null)
        {
            var apiKey = Environment.GetEnvironmentVariable(API_KEY_SETTING);
            return string.IsNullOrEmpty(apiKey) ? DEFAULT_API_KEY : apiKey;
        }
    }
}
