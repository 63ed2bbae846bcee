/*
 * Turns one catalogue family into a selectable item and builds a Product for each listed product,
 * keeping their order.
 */
using System.Collections.Generic;
using Lucy.Core.Common.Models;

namespace Lucy.Core.CI.Models
{
    public class ProductFamily : SelectionListItem
    {
        public IList<Product> Products { get; }

        public ProductFamily(ProductFamilyModel family)
        {
            Title = family.Name!;

            Products = new List<Product>();
            foreach (ProductModel product in family.Products)
            {
                Products.Add(new Product(product));
            }
        }

        public override void ClearSelections()
        {
            base.ClearSelections();

            // Each Product clears its own sizes, so this resets the whole family subtree.
            foreach (Product product in Products)
            {
                product.ClearSelections();
            }
        }
    }
}
