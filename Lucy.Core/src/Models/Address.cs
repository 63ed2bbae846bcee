/*
 * Plain postal address model that Newtonsoft.Json maps to and from camelCase JSON keys, one string
 * per line, city, state, postal code and country.
 */
using Newtonsoft.Json;

namespace Lucy.Core.Models
{
    public class Address
    {
        [JsonProperty("line1")]
        public string Line1 { get; set; }

        [JsonProperty("line2")]
        public string Line2 { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("postalCode")]
        public string PostalCode { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }
    }
}
