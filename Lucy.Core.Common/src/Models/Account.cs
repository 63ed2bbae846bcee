/*
 * Holds a user's account profile for JSON with Newtonsoft.Json. Each property is read from and
 * written to the JSON name given in its attribute, not its C# name.
 */
using Newtonsoft.Json;

namespace Lucy.Core.Common.Models
{
    public class Account
    {
        /// <summary>
        /// Read from the key appUserId; when that key is absent, Id stays 0.
        /// </summary>
        [JsonProperty("appUserId")]
        public int Id { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("familyGroupName")]
        public string FamilyGroupName { get; set; }

        [JsonProperty("isOwner")]
        public bool IsOwner { get; set; }

        [JsonProperty("hasTransmitter")]
        public bool HasTransmitter { get; set; }
        [JsonProperty("phoneNumber")]
        public string PhoneNumber { get; set; }
    }
}
