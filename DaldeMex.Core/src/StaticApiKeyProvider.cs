using ObteZa.Core.Services;

namespace DaldeMex.Core
{
    /// <summary>
    /// A simple IApiKeyProvider that returns a single static API key.
    /// </summary>
    public class StaticApiKeyProvider : IApiKeyProvider
    {
        private readonly string apiKey;

        public StaticApiKeyProvider(string apiKey)
        {
            this.apiKey = apiKey;
        }

        /// <summary>
        /// The apiName argument is ignored; every API receives the same key.
        /// </summary>
        public string GetApiKey(string apiName = null)
        {
            return apiKey;
        }
    }
}
