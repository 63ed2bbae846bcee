/*
 * Pharmacy record deserialized from camelCase JSON, with a helper that formats its nested Address
 * as multi-line display text.
 */
using System.Text;
using Newtonsoft.Json;

namespace Lucy.Core.Models
{
    public class PharmacyModel
    {
        [JsonProperty("address")]
        public Address Address { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("phoneNumber")]
        public string PhoneNumber { get; set; }

        [JsonProperty("website")]
        public string Website { get; set; }

        /// <summary>
        /// Needs Address to be non-null. For example, Line1 "1 Main St", no Line2, PostalCode
        /// "12345", City "Springfield", no State and Country "US" give "1 Main St\n12345
        /// Springfield, US".
        /// </summary>
        public string GetAddressText()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(Address.Line1);
            if (!string.IsNullOrEmpty(Address.Line2))
            {
                stringBuilder.Append("\n" + Address.Line2);
            }
            // The break before the city line is added only if Line1 or Line2 wrote something, so
            // an empty street part does not start the text with a newline.
            if (stringBuilder.Length > 0)
            {
                stringBuilder.Append("\n");
            }
            if (!string.IsNullOrEmpty(Address.PostalCode))
            {
                stringBuilder.Append(Address.PostalCode + " ");
            }
            stringBuilder.Append(Address.City + ", ");
            if (!string.IsNullOrEmpty(Address.State))
            {
                stringBuilder.Append(Address.State + ", ");
            }
            stringBuilder.Append(Address.Country);
            return stringBuilder.ToString();
        }
    }
}
