/*
 * Flat product record returned by GetCurrentProductAsync and built by
 * IncontinenceProduct.GetModel; ProductId and EcpProductId are separate ids.
 */
using Lucy.Core.Common.Models;

namespace Lucy.Core.CI.Models
{
    public class IncontinenceProductModel
    {
        public int ProductId { get; set; }
        public MarketModel.MarketType MarketCode { get; set; }
        public string? Family { get; set; }
        public string? Name { get; set; }
        public string? Size { get; set; }
        public StripLength StripLength { get; set; }
        public int ThresholdCategory { get; set; }
        public string? PadType { get; set; }
        public int EcpProductId { get; set; }
    }
}
