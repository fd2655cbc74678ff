/*
 * Base for API clients that share one HttpClient. The constructor stamps an API key header onto
 * it, ForceNewHttpClient swaps in a client for another base URL while copying its default headers,
 * and GetAccessToken prefers a Token set on the instance over asking the token provider.
 */
using System.Net.Http;
using DaldeMex.Core.Interfaces;
using ObteZa.Core.Services;
using System.Threading.Tasks;
using DaldeMex.Core.Extensions;

namespace DaldeMex.Core
{
    public abstract class ApiClientBase : IApiClientBase
    {
        /// <summary>
        /// Reassigned by ForceNewHttpClient, so a reference taken earlier keeps pointing at the old
        /// client.
        /// </summary>
        protected HttpClient client;
        protected readonly ITokenProvider tokenProvider;

        public string Token { get; set; }

        public ApiClientBase(HttpClient client, IApiKeyProvider apiKeyProvider, ITokenProvider tokenProvider)
        {
            this.client = client;
            this.tokenProvider = tokenProvider;

            // Attach the API key header if available
            client.SetApiKeyHeader(apiKeyProvider.GetApiKey(null));
        }

        public void ForceNewHttpClient(string baseUrl)
        {
            // The new client carries the default headers of the previous one, such as the API key.
            var previous = client;
            client = new HttpClient
            {
                BaseAddress = new System.Uri(baseUrl)
            };
            foreach (var header in previous.DefaultRequestHeaders)
            {
                client.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);
            }
        }

        /// <summary>
        /// An empty Token counts as unset, so the provider is asked; with StaticTokenProvider that
        /// yields null.
        /// </summary>
        protected async Task<string> GetAccessToken()
        {
            if (!string.IsNullOrEmpty(Token))
                return Token;

            return await tokenProvider.GetToken();
        }
    }
}
