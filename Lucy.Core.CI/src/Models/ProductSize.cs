using Lucy.Core.Common.Models;

namespace Lucy.Core.CI.Models
{
    public class ProductSize : SelectionListItem
    {
        internal StripLength StripLength { get; }

        /// <summary>
        /// Not used in LUCY. It is sent to the server in order to tell older mobile versions if this is a product that not only has Event Indicator but also Change Indicator
        /// </summary>
        internal int ThresholdCategory { get; }

        internal int ProductId { get; }

        /// <summary>
        /// Takes Strip, ThresholdCategory and Id straight from the size model; being internal, only
        /// this assembly reads them.
        /// </summary>
        public ProductSize(ProductSizeModel size)
        {
            Title = size.Name!;
            StripLength = size.Strip;
            ThresholdCategory = size.ThresholdCategory;
            ProductId = size.Id;
        }
    }
}
