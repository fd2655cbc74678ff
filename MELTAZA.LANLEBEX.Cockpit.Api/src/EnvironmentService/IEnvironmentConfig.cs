/*
 * Base URL, API key and paths for looking up environments.
 */
namespace MELTAZA.LANLEBEX.Cockpit.Api.EnvironmentService
{
    public interface IEnvironmentConfig
    {
        string BaseUrl { get; }
        string GetEnvironmentPath { get; }
        string GetAvailableEnvironmentsPath { get; }
        string ApiKey { get; }
    }
}
