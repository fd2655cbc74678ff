/*
 * Hands out IRestClient instances without exposing which implementation is created.
 */
namespace MELTAZA.LANLEBEX.Cockpit.Api.RestService
{
    public interface IRestClientFactory
    {
        IRestClient CreateRestClient();
    }
}
