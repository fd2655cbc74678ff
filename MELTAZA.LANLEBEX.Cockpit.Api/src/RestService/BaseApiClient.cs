namespace MELTAZA.LANLEBEX.Cockpit.Api.RestService
{
    /// <summary>
    /// Base of the web service clients: owns the rest client, which ReConfigure points at another
    /// base url.
    /// </summary>
    public abstract class BaseApiClient : IBaseApiClient
    {
        protected IRestClient restClient;

        protected BaseApiClient(IRestClientFactory restClientFactory)
        {
            restClient = restClientFactory.CreateRestClient();
        }

        public void ReConfigure(string url)
        {
            restClient.SetUp(url);
        }
    }
}
