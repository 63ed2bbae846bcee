/*
 * Deserializes a catalogue payload in the service's JSON shape into market models with Newtonsoft,
 * wraps them in ProductsListData and checks the markets with their localized titles, then the
 * product and its sizes. The English texts are loaded first and registered as the localization
 * service in the MvvmCross container, since the market titles are compared with those texts.
 */
using System.Collections.Generic;
using System.Linq;
using Braritra.Shared.Logging;
using Lucy.Core.CI.Models;
using Lucy.Core.Common.Services.Localization;
using MvvmCross.IoC;
using Newtonsoft.Json;
using Xunit;

namespace Lucy.Tests.CI
{
    public class ProductCatalogueTests
    {
        /// <summary>
        /// Strip comes once as a name and once as the number 2, so deserializing must accept both
        /// forms; the second market has no families at all.
        /// </summary>
        private const string Payload = @"[
            { ""name"": ""Europe"", ""code"": ""Europe"", ""productFamilies"": [
                { ""name"": ""Comfort"", ""products"": [
                    { ""name"": ""Comfort Plus"", ""absorptionClass"": ""6"", ""padType"": ""Shaped"", ""sizes"": [
                        { ""name"": ""M"", ""strip"": ""Medium"", ""thresholdCategory"": 2, ""id"": 11 },
                        { ""name"": ""L"", ""strip"": 2, ""thresholdCategory"": 2, ""id"": 12 } ] } ] } ] },
            { ""name"": ""North America"", ""code"": ""NorthAmerica"", ""productFamilies"": [] }
        ]";

        [Fact]
        public void CataloguePayloadBecomesMarketsFamiliesProductsAndSizes()
        {
            var texts = new Lucy.Host.HostLocalizationService(new LogService());
            texts.Initialize(Localization.LocalizationPath);
            MvxIoCContainer.Initialize().RegisterSingleton<ILocalizationService>(texts);

            var data = new ProductsListData(JsonConvert.DeserializeObject<IList<MarketModel>>(Payload));

            Assert.Equal(new[] { texts.Localized.FindProduct.Europe, texts.Localized.FindProduct.NorthAmerica }, data.Markets.Select(m => m.Title));
            Assert.True(data.Markets[1].IsNorthAmericaMarket);
            // Single() also fails the test if the payload yields more than one family or product.
            var product = data.Markets[0].ProductFamilies.Single().Products.Single();
            Assert.Equal(("Comfort Plus", "6", "Shaped"), (product.Title, product.AbsorptionClass, product.PadType));
            Assert.Equal(new[] { "M", "L" }, product.Sizes.Select(s => s.Title));
        }
    }
}
