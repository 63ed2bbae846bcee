/*
 * Reads an access token, its lifetime in seconds from expires_in, and a refresh token from JSON.
 */
using Newtonsoft.Json;

namespace Lucy.Core.Common.Models
{
    public class Token
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("expires_in")]
        public int ExpirationInSeconds { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }
    }
}
