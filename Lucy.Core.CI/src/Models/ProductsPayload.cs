/*
 * Describes the JSON of the product catalogue response as nested value types: markets contain
 * product families, families contain products, and products contain sizes. Market, ProductFamily,
 * Product and ProductSize each copy one of these levels into a selectable list item.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Lucy.Core.Common.Models;

namespace Lucy.Core.CI.Models
{
    /// <summary>
    /// Service Model for the response on the payload GET /product
    /// </summary>
    public struct MarketModel
    {
        [JsonProperty("name")]
        public string? Name { get; set; }

        /// <summary>
        /// Read by StringEnumConverter from the strings Europe or NorthAmerica; any other code
        /// string fails deserialization.
        /// </summary>
        [JsonProperty("code")]
        public MarketType Code { get; set; }

        /// <summary>
        /// The Market constructor loops over this list, so the response must include it.
        /// </summary>
        [JsonProperty("productFamilies")]
        public IList<ProductFamilyModel> ProductFamilies { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public enum MarketType
        {
            [EnumMember(Value = "Europe")]
            Europe,

            [EnumMember(Value = "NorthAmerica")]
            NorthAmerica
        }
    }

    public struct ProductFamilyModel
    {
        [JsonProperty("name")]
        public string? Name { get; set; }

        [JsonProperty("products")]
        public List<ProductModel> Products { get; set; }
    }

    public struct ProductModel
    {
        [JsonProperty("name")]
        public string? Name { get; set; }

        [JsonProperty("absorptionClass")]
        public string? AbsorptionClass { get; set; }

        [JsonProperty("padType")]
        public string? PadType { get; set; }

        [JsonProperty("sizes")]
        public List<ProductSizeModel> Sizes { get; set; }
    }

    public struct ProductSizeModel
    {
        [JsonProperty("name")]
        public string? Name { get; set; }

        /// <summary>
        /// The strip key becomes StripLength, which ProductSize carries on into IncontinenceProduct
        /// and its model.
        /// </summary>
        [JsonProperty("strip")]
        public StripLength Strip { get; set; }

        [JsonProperty("thresholdCategory")]
        public int ThresholdCategory { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }
    }
}
