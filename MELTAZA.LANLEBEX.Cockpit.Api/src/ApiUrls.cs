using System;

namespace MELTAZA.LANLEBEX.Cockpit.Api
{
    /// <summary>
    /// Base urls of the web services. All services are served from one host, named by the
    /// COCKPIT_BACKEND_URL setting (an environment variable), by default the local backend
    /// stand-in. The setting is read on every access.
    /// </summary>
    public static class ApiUrls
    {
        public const string BACKEND_URL_SETTING = "COCKPIT_BACKEND_URL";
        private const string DEFAULT_BACKEND_URL = "http://127.0.0.1:5080/";

        public static string BackendBaseUrl
        {
            get
            {
                var url = Environment.GetEnvironmentVariable(BACKEND_URL_SETTING);
                if (string.IsNullOrEmpty(url))
                {
                    return DEFAULT_BACKEND_URL;
                }
                // Relative paths are resolved against the base, which needs its trailing slash.
                return url.EndsWith("/") ? url : url + "/";
            }
        }

        public static string AuthServiceBaseUrl => BackendBaseUrl;

        public static string ConsentServiceBaseUrl => BackendBaseUrl;

        public static string DeviceDataServiceBaseUrl => BackendBaseUrl;

        public static string EnvironmentServiceBaseUrl => BackendBaseUrl;

        /// <summary>
        /// {0} is the app version, so each version reads its own compatibility list.
        /// </summary>
        public static string DeviceCompatibilityListBaseUrlTemplate => BackendBaseUrl + "compatibility/{0}/";
    }
}
