using System.Collections.Generic;

namespace MELTAZA.LANLEBEX.Cockpit.Api.Utility
{
    public static class HttpUtility
    {
        /// <summary>
        /// Per-call headers carrying the access token as a bearer token. An empty token still
        /// gives the header, which the service then refuses.
        /// </summary>
        public static Dictionary<string, string> BuildAuthHeader(string accessToken)
        {
            return new Dictionary<string, string>
            {
                { "Authorization", "Bearer " + accessToken }
            };
        }
    }
}
