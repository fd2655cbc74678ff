/*
 * Wraps an HttpResponseMessage into a plain result holding the status, a success flag, and either
 * the raw body, a deserialized object or the content stream. Every factory treats a null response
 * as NotFound with IsSuccessStatusCode false and no content, so callers can pass a missing
 * response without checking for null first.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace DaldeMex.Core.Models
{
    /// <summary>
    /// Typed form filled by the generic and stream factories; Content holds the parsed object or
    /// the stream.
    /// </summary>
    public class RestResponse<T> : RestResponse where T : class
    {
        public T Content { get; set; }
    }

    public class RestResponse
    {
        /// <summary>
        /// Protected setters mean code outside this hierarchy gets these values only from the
        /// factories.
        /// </summary>
        public HttpStatusCode StatusCode { get; protected set; }
        public bool IsSuccessStatusCode { get; protected set; }
        public string Body { get; set; }

        public static async Task<RestResponse> FromResponseAsync(HttpResponseMessage response)
        {
            var restResponse = new RestResponse();

            if (response == null)
            {
                restResponse.IsSuccessStatusCode = false;
                restResponse.StatusCode = HttpStatusCode.NotFound;
                restResponse.Body = null;
                return restResponse;
            }

            restResponse.IsSuccessStatusCode = response.IsSuccessStatusCode;
            restResponse.StatusCode = response.StatusCode;
            // Reads the whole body into memory as a string.
            restResponse.Body = await response.Content.ReadAsStringAsync();

            return restResponse;
        }

        /// <summary>
        /// Body is left null here; only Content carries the result. Malformed JSON, or JSON that
        /// does not fit TResult, is caught and leaves Content null while the status fields still
        /// reflect the response.
        /// </summary>
        public static async Task<RestResponse<TResult>> FromResponseAsync<TResult>(HttpResponseMessage response)
            where TResult : class
        {
            var restResponse = new RestResponse<TResult>();

            if (response == null)
            {
                restResponse.IsSuccessStatusCode = false;
                restResponse.StatusCode = HttpStatusCode.NotFound;
                restResponse.Content = default(TResult);
                return restResponse;
            }

            restResponse.IsSuccessStatusCode = response.IsSuccessStatusCode;
            restResponse.StatusCode = response.StatusCode;

            var responseAsString = await response.Content.ReadAsStringAsync();
            if (responseAsString != null)
            {
                try
                {
                    restResponse.Content = JsonConvert.DeserializeObject<TResult>(responseAsString);
                }
                catch (Exception)
                {
                    restResponse.Content = default(TResult);
                }
            }

            return restResponse;
        }

        /// <summary>
        /// Content is the response's own content stream, handed to the caller unread; Body stays
        /// null.
        /// </summary>
        public static async Task<RestResponse<Stream>> FromResponseAsStreamAsync(HttpResponseMessage response)
        {
            var restResponse = new RestResponse<Stream>();

            if (response == null)
            {
                restResponse.IsSuccessStatusCode = false;
                restResponse.StatusCode = HttpStatusCode.NotFound;
                restResponse.Content = null;
                return restResponse;
            }

            restResponse.IsSuccessStatusCode = response.IsSuccessStatusCode;
            restResponse.StatusCode = response.StatusCode;

            var resultStream = await response.Content.ReadAsStreamAsync();
            if (resultStream == null)
                return restResponse;

            restResponse.Content = resultStream;
            return restResponse;
        }
    }
}
