/*
 * Builds a Market for each market model in the catalogue response, keeping their order; an empty
 * input gives an empty list.
 */
using System.Collections.Generic;

namespace Lucy.Core.CI.Models
{
    public class ProductsListData
    {
        public IList<Market> Markets { get; }

        public ProductsListData(IEnumerable<MarketModel> data)
        {
            Markets = new List<Market>();

            foreach (var market in data)
            {
                Markets.Add(new Market(market));
            }
        }
    }
}
