/*
 * Gives DeviceDataService its base url, read anew from ApiUrls on each access, and relative paths
 * without a leading slash, which resolve under that base.
 */
namespace MELTAZA.LANLEBEX.Cockpit.Api.DeviceDataService
{
    /// <summary>
    /// The {language} placeholder is filled by DeviceDataService.
    /// </summary>
    public class DeviceDataServiceConfig : IDeviceDataServiceConfig
    {
        private const string CREATE_DEVICE_DATA_PATH = "api/v1/devicedata";
        private const string CONSENT_PATH = "api/v1/devicedata/consent";
        private const string CONSENT_FOR_LANGUAGE_PATH = "api/v1/devicedata/consent/{language}";

        public string BaseUrl => ApiUrls.DeviceDataServiceBaseUrl;
        public string CreateDeviceDataPath => CREATE_DEVICE_DATA_PATH;
        /// <summary>
        /// Asking for consent and accepting it share one path; DeviceDataService tells them apart
        /// by sending GET or POST.
        /// </summary>
        public string GetHasConsentPath => CONSENT_PATH;
        public string AcceptConsentPath => CONSENT_PATH;
        public string GetConsentForLanguagePath => CONSENT_FOR_LANGUAGE_PATH;
    }
}
