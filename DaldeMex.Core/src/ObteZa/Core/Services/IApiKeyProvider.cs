namespace ObteZa.Core.Services
{
    /// <summary>
    /// Supplies the API key that the API clients send with their requests.
    /// </summary>
    public interface IApiKeyProvider
    {
        string GetApiKey(string apiName = null);
    }
}
