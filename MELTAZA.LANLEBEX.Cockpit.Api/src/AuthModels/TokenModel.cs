using System;
using Newtonsoft.Json;

namespace MELTAZA.LANLEBEX.Cockpit.Api.AuthModels
{
    /// <summary>
    /// Token response from the token endpoint, also stored locally. expire_date is added on the
    /// client and is not part of the server response.
    /// </summary>
    public class TokenModel
    {
        /// <summary>
        /// Access token.
        /// </summary>
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// Date when the token expires.
        /// </summary>
        [JsonProperty("expire_date")]
        public DateTime ExpireDate { private get; set; } 
        
        /// <summary>
        /// Number of seconds till expiry.
        /// This gets updated.
        /// </summary>
        [JsonProperty("expires_in")]
        public int Expires { get; set; }

        /// <summary>
        /// Refresh token.
        /// </summary>
        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// Token type.
        /// </summary>
        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        /// <summary>
        /// Check if the Access-Token is expired.
        /// </summary>
        /// <returns>True when the token is no longer valid.</returns>
        public bool IsExpired()
        {
            // The comparison uses local time. A token with the default ExpireDate, which is
            // DateTime.MinValue, always counts as expired.
            return DateTime.Now > ExpireDate;
        }
    }
}
