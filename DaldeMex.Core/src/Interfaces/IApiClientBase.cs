/*
 * Lets callers preset a token or repoint a client's base URL.
 */
namespace DaldeMex.Core.Interfaces
{
    public interface IApiClientBase
    {
        string Token { get; set; }
        void ForceNewHttpClient(string baseUrl);
    }
}
