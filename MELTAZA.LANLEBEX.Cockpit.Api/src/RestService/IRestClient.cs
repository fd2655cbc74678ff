/*
 * Abstracts HTTP calls: GET, POST, PUT and DELETE return a RestResponse, while GetRawAsync returns
 * the unprocessed HttpResponseMessage. SetUp takes a base URL and optional headers. Each request
 * can also take extra headers and a cancellation token, and both are null unless given.
 * DeleteAsync takes body content in the same way as PostAsync and PutAsync.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DaldeMex.Core.Models;

namespace MELTAZA.LANLEBEX.Cockpit.Api.RestService
{
    public interface IRestClient
    {
        Task<RestResponse> GetAsync(string url, Dictionary<string, string> headers = null, CancellationToken? ct = null);
        Task<RestResponse> PostAsync(string url, HttpContent postContent, Dictionary<string, string> headers = null, CancellationToken? ct = null);
        void SetUp(string baseUrl, Dictionary<string, string> headers = null);
        Task<RestResponse> PutAsync(string url, HttpContent putContent, Dictionary<string, string> headers = null, CancellationToken? ct = null);
        Task<RestResponse> DeleteAsync(string url, HttpContent deleteContent, Dictionary<string, string> headers = null, CancellationToken? ct = null);
        Task<HttpResponseMessage> GetRawAsync(string url, Dictionary<string, string> headers = null, CancellationToken? ct = null);
    }
}
