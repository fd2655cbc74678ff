/*
 * Base URL plus relative paths for the device data upload and the consent check, accept and text
 * endpoints.
 */
namespace MELTAZA.LANLEBEX.Cockpit.Api.DeviceDataService
{
    public interface IDeviceDataServiceConfig
    {
        string BaseUrl { get; }
        string CreateDeviceDataPath { get; }
        string GetHasConsentPath { get; }
        string AcceptConsentPath { get; }
        string GetConsentForLanguagePath { get; }
    }
}
