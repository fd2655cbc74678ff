/*
 * Uploads device data and handles consent: checking whether it was accepted, accepting it, and
 * fetching its text for a language, with ReConfigure inherited from IBaseApiClient.
 */
using MELTAZA.LANLEBEX.Cockpit.Api.RestService;
using MELTAZA.LANLEBEX.Cockpit.Api.DeviceDataModels;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Cockpit.Api.DeviceDataService
{
    public interface IDeviceDataService : IBaseApiClient
    {
        Task<bool> CreateDeviceDataAsync(DeviceDataModel dto);
        Task<bool> GetHasAcceptedConsentAsync();
        Task<bool> AcceptConsentAsync();
        Task<string> GetConsentForLanguageAsync(string language);
    }
}
