/*
 * Extension methods on HttpClient that build one HttpRequestMessage per call and hand it to
 * SendAsync, plus setters for the Authorization and API key default headers. The plain verbs send
 * no body. The AsJson variants serialize the body with Json.NET as indented UTF-8 JSON, or send an
 * empty JSON-typed body when it is null. Relative paths are resolved against the client's
 * BaseAddress by HttpClient.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace DaldeMex.Core.Extensions
{
    public static class HttpClientExtensions
    {
        /// <summary>
        /// Returns the SendAsync task directly rather than awaiting it, so no async state machine
        /// is made and failures surface at the caller's await.
        /// </summary>
        public static Task<HttpResponseMessage> GetExtendedAsync(this HttpClient client, string path)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, path);
            return client.SendAsync(request);
        }

        public static Task<HttpResponseMessage> PutExtendedAsync(this HttpClient client, string path)
        {
            var request = new HttpRequestMessage(HttpMethod.Put, path);
            return client.SendAsync(request);
        }

        public static Task<HttpResponseMessage> DeleteExtendedAsync(this HttpClient client, string path)
        {
            var request = new HttpRequestMessage(HttpMethod.Delete, path);
            return client.SendAsync(request);
        }

        public static Task<HttpResponseMessage> PostExtendedAsync(this HttpClient client, string path)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, path);
            return client.SendAsync(request);
        }

        public static Task<HttpResponseMessage> PostAsJsonAsync<TBody>(this HttpClient client, string path, TBody json) where TBody : class
        {
            var request = new HttpRequestMessage(HttpMethod.Post, path);
            // A null body still yields Content holding an empty string with the application/json
            // media type, so a Content-Type header is sent.
            if (json == null)
                request.Content = new StringContent(string.Empty, Encoding.UTF8, "application/json");
            else
                request.Content = new StringContent(JsonConvert.SerializeObject(json, Formatting.Indented), Encoding.UTF8, "application/json");
            return client.SendAsync(request);
        }

        public static Task<HttpResponseMessage> PutAsJsonAsync<TBody>(this HttpClient client, string path, TBody json) where TBody : class
        {
            var request = new HttpRequestMessage(HttpMethod.Put, path);
            if (json == null)
                request.Content = new StringContent(string.Empty, Encoding.UTF8, "application/json");
            else
                request.Content = new StringContent(JsonConvert.SerializeObject(json, Formatting.Indented), Encoding.UTF8, "application/json");
            return client.SendAsync(request);
        }

        public static Task<HttpResponseMessage> PatchAsJsonAsync<TBody>(this HttpClient client, string path, TBody json) where TBody : class
        {
            // The verb is built from its name, which HttpMethod sends as written.
            var request = new HttpRequestMessage(new HttpMethod("PATCH"), path);
            if (json == null)
                request.Content = new StringContent(string.Empty, Encoding.UTF8, "application/json");
            else
                request.Content = new StringContent(JsonConvert.SerializeObject(json, Formatting.Indented), Encoding.UTF8, "application/json");
            return client.SendAsync(request);
        }

        public static Task<HttpResponseMessage> DeleteAsJsonAsync<TBody>(this HttpClient client, string path, TBody json) where TBody : class
        {
            // Sends a DELETE that carries a JSON body; the request is built by hand because
            // HttpClient's DeleteAsync takes no content.
            var request = new HttpRequestMessage(HttpMethod.Delete, path);
            if (json == null)
                request.Content = new StringContent(string.Empty, Encoding.UTF8, "application/json");
            else
                request.Content = new StringContent(JsonConvert.SerializeObject(json, Formatting.Indented), Encoding.UTF8, "application/json");
            return client.SendAsync(request);
        }

        /// <summary>
        /// Replaces the Authorization default header, so every later request on this client carries
        /// it; a second call overwrites rather than adds.
        /// </summary>
        public static void SetToken(this HttpClient client, string scheme, string token)
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(scheme, token);
        }

        public static void SetBearerToken(this HttpClient client, string token)
        {
            client.SetToken("Bearer", token);
        }

        /// <summary>
        /// Null or empty keys are skipped so no blank header is sent; Add appends, so calling twice
        /// on the same client gives the header two values.
        /// </summary>
        public static void SetApiKeyHeader(this HttpClient client, string apiKey)
        {
            if (!string.IsNullOrEmpty(apiKey))
            {
                client.DefaultRequestHeaders.Add("ApiKey-Authorization", apiKey);
            }
        }
    }
}
