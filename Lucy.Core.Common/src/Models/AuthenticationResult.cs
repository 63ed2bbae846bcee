/*
 * Carries the result of an authentication request, mapping the snake_case token keys and the error
 * and error_description keys onto properties.
 */
using Newtonsoft.Json;

namespace Lucy.Core.Common.Models
{
    public class AuthenticationResult
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("id_token")]
        public string IdToken { get; set; }

        [JsonProperty("error")]
        public string ErrorCode { get; set; }

        [JsonProperty("error_description")]
        public string ErrorMessage { get; set; }
    }
}
