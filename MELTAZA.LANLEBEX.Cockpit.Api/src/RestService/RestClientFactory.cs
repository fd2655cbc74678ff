namespace MELTAZA.LANLEBEX.Cockpit.Api.RestService
{
    /// <summary>
    /// Hands out a new RestClient, with its own HttpClient, on every call.
    /// </summary>
    public class RestClientFactory : IRestClientFactory
    {
        public IRestClient CreateRestClient()
        {
            return new RestClient();
        }
    }
}
