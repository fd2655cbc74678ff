/*
 * Sends HTTP requests through one HttpClient per instance, resolves each path against the base url
 * last given to SetUp, and lays that call's headers over the default ones. The four verb methods
 * go through SendAsync, which turns the reply into a RestResponse and disposes it. GetRawAsync
 * hands back the undisposed HttpResponseMessage, which its caller then owns.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DaldeMex.Core.Models;

namespace MELTAZA.LANLEBEX.Cockpit.Api.RestService
{
    /// <summary>
    /// IRestClient on one HttpClient. Paths are resolved against the base url given to SetUp, so
    /// paths with a leading slash start at the host root. Per-call headers win over the defaults.
    /// </summary>
    public class RestClient : IRestClient
    {
        private readonly HttpClient httpClient = new HttpClient();
        private Uri baseUri;
        private Dictionary<string, string> defaultHeaders = new Dictionary<string, string>();

        public void SetUp(string baseUrl, Dictionary<string, string> headers = null)
        {
            // Both the base and the defaults are replaced, so calling SetUp without headers, as
            // ReConfigure does, drops any earlier default headers.
            baseUri = new Uri(baseUrl);
            defaultHeaders = headers ?? new Dictionary<string, string>();
        }

        public Task<RestResponse> GetAsync(string url, Dictionary<string, string> headers = null, CancellationToken? ct = null)
        {
            return SendAsync(HttpMethod.Get, url, null, headers, ct);
        }

        public Task<RestResponse> PostAsync(string url, HttpContent postContent, Dictionary<string, string> headers = null, CancellationToken? ct = null)
        {
            return SendAsync(HttpMethod.Post, url, postContent, headers, ct);
        }

        public Task<RestResponse> PutAsync(string url, HttpContent putContent, Dictionary<string, string> headers = null, CancellationToken? ct = null)
        {
            return SendAsync(HttpMethod.Put, url, putContent, headers, ct);
        }

        public Task<RestResponse> DeleteAsync(string url, HttpContent deleteContent, Dictionary<string, string> headers = null, CancellationToken? ct = null)
        {
            return SendAsync(HttpMethod.Delete, url, deleteContent, headers, ct);
        }

        public Task<HttpResponseMessage> GetRawAsync(string url, Dictionary<string, string> headers = null, CancellationToken? ct = null)
        {
            return SendRawAsync(HttpMethod.Get, url, null, headers, ct);
        }

        private async Task<RestResponse> SendAsync(HttpMethod method, string url, HttpContent content, Dictionary<string, string> headers, CancellationToken? ct)
        {
            // The response is disposed when this block ends, so RestResponse must take everything
            // it needs before then.
            using (var response = await SendRawAsync(method, url, content, headers, ct))
            {
                return await RestResponse.FromResponseAsync(response);
            }
        }

        private Task<HttpResponseMessage> SendRawAsync(HttpMethod method, string url, HttpContent content, Dictionary<string, string> headers, CancellationToken? ct)
        {
            var request = new HttpRequestMessage(method, baseUri != null ? new Uri(baseUri, url) : new Uri(url)) { Content = content };
            var allHeaders = new Dictionary<string, string>(defaultHeaders);
            foreach (var header in headers ?? new Dictionary<string, string>())
            {
                // Assigning by indexer lets a per-call Authorization replace a default of the same
                // name instead of adding a second value.
                allHeaders[header.Key] = header.Value;
            }
            foreach (var header in allHeaders)
            {
                // Headers that belong on the content, such as Content-Type, are refused by the
                // request headers and skipped without error.
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            return httpClient.SendAsync(request, ct ?? CancellationToken.None);
        }
    }
}
