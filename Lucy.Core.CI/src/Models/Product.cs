/*
 * Turns one catalogue ProductModel into a selectable item that holds its sizes, absorption class
 * and pad type.
 */
using System.Collections.Generic;
using Lucy.Core.Common.Models;

namespace Lucy.Core.CI.Models
{
    public class Product : SelectionListItem
    {
        public IList<ProductSize> Sizes { get; }

        public string AbsorptionClass { get; }

        public string PadType { get; }

        public Product(ProductModel product)
        {
            // The ! operators only silence nullable warnings, so a missing name, class or pad type
            // is stored as null.
            Title = product.Name!;
            AbsorptionClass = product.AbsorptionClass!;
            PadType = product.PadType!;

            Sizes = new List<ProductSize>();
            foreach (ProductSizeModel size in product.Sizes)
            {
                Sizes.Add(new ProductSize(size));
            }
        }

        public override void ClearSelections()
        {
            // Clears this product, then every size beneath it.
            base.ClearSelections();

            foreach (ProductSize size in Sizes)
            {
                size.ClearSelections();
            }
        }
    }
}
