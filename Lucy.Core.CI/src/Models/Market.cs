/*
 * Wraps one catalogue market as a selectable list item and builds the ProductFamily, Product and
 * ProductSize tree beneath it. Clearing selections walks that tree, so one call on a market resets
 * every level under it.
 */
using System;
using System.Collections.Generic;
using Braritra.Shared.Localization;
using MvvmCross;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Localization;

namespace Lucy.Core.CI.Models
{
    public class Market : SelectionListItem
    {
        public IList<ProductFamily> ProductFamilies { get; }

        public MarketModel.MarketType MarketType { get; }

        public bool IsNorthAmericaMarket => MarketType == MarketModel.MarketType.NorthAmerica;

        /// <summary>
        /// The enum name, for example NorthAmerica, serves as the list item id.
        /// </summary>
        public override string Id => MarketType.ToString();

        public Market(MarketModel market)
        {
            MarketType = market.Code;
            // The localized title comes from the FindProduct section; a market type other than
            // Europe or NorthAmerica throws ArgumentOutOfRangeException.
            Title = GetTitleForMarketType();

            ProductFamilies = new List<ProductFamily>();
            foreach (ProductFamilyModel family in market.ProductFamilies)
            {
                ProductFamilies.Add(new ProductFamily(family));
            }
        }

        public override void ClearSelections()
        {
            // Resets this item first, then each family, which in turn resets its products and
            // their sizes.
            base.ClearSelections();

            foreach (ProductFamily productFamily in ProductFamilies)
            {
                productFamily.ClearSelections();
            }
        }
        private string GetTitleForMarketType()
        {
            Lucy.Core.Common.Services.Localization.Localization.FindProduct findProduct = Mvx.IoCProvider.Resolve<ILocalizationService>().Localized.FindProduct;
            return MarketType switch
            {
                MarketModel.MarketType.Europe => findProduct.Europe,
                MarketModel.MarketType.NorthAmerica => findProduct.NorthAmerica,
                _ => throw new ArgumentOutOfRangeException(nameof(MarketType), MarketType, null)
            };
        }
    }
}
