/*
 * Presents one incontinence product for display, built either from catalogue objects picked in the
 * selection flow or from a stored IncontinenceProductModel. Each constructor first resolves the
 * localization and language picker services from the MvvmCross container. It then fills the title,
 * attribute label, attribute value and size, swapping the roles of product and family for the
 * North America market. GetModel turns the object back into a model, and returns the stored model
 * unchanged when one exists. A webshop command opens a country-specific link in the external
 * browser.
 */
using System;
using System.Threading.Tasks;
using Braritra.Shared.Localization;
using MvvmCross;
using MvvmCross.Commands;
using Xamarin.Essentials;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.LanguagePicker;
using Lucy.Core.Common.Utilities;

namespace Lucy.Core.CI.Models
{
    public class IncontinenceProduct
    {
        /// <summary>
        /// Key looked up in the IntroCards localization section, both to decide HasWebshopLink and
        /// to fetch the URL.
        /// </summary>
        private const string WebshopLinkKey = "WebshopLink";

        private readonly Market _market;
        private readonly ProductFamily _productFamily;
        private readonly Product _product;
        private readonly ProductSize _productSize;
        /// <summary>
        /// Set only by the model constructor, while the four catalogue fields above are set only by
        /// the other constructor, so each instance uses one of the two sets.
        /// </summary>
        private readonly IncontinenceProductModel _model;

        private ILocalizationService _localizationService;
        private ILanguagePickerService _languagePickerService;

        public Lucy.Core.Common.Services.Localization.Localization.IncontinenceProduct Localization { get; private set; }

        public int? Id { get; set; }

        public string Title { get; private set; } = null!;
        public string AttributeKey { get; private set; } = null!;
        public string AttributeValue { get; private set; } = null!;
        public string Size { get; set; } = null!;

        public bool HasWebshopLink { get; private set; }

        public StripLength StripLength { get; private set; }

        public MvxAsyncCommand
        OpenWebshopLinkCommand
        { get; }

        public IncontinenceProduct(Market market, ProductFamily productFamily, Product product, ProductSize productSize)
        {
            // Must run first: the lines below read both services, and
            // PopulateAttributesFromProductData reads Localization.
            Initialize();

            _market = market;
            _product = product;
            _productFamily = productFamily;
            _productSize = productSize;

            HasWebshopLink = _languagePickerService.KeyHasValueForUserCountry(WebshopLinkKey, _localizationService.Localized?.IntroCards);
            OpenWebshopLinkCommand = new MvxAsyncCommand(OpenWebshopLinkAsync);

            PopulateAttributesFromProductData();
        }

        public IncontinenceProduct(IncontinenceProductModel model)
        {
            Initialize();

            // Keeping the model lets GetModel return it as it is, so ThresholdCategory, PadType
            // and EcpProductId survive a round trip.
            _model = model;
            Id = model.ProductId;

            StripLength = model.StripLength;

            HasWebshopLink = _languagePickerService.KeyHasValueForUserCountry(WebshopLinkKey, _localizationService.Localized?.IntroCards);
            OpenWebshopLinkCommand = new MvxAsyncCommand(OpenWebshopLinkAsync);

            PopulateAttributesFromModel(model);
        }

        private void Initialize()
        {
            _localizationService = Mvx.IoCProvider.Resolve<ILocalizationService>();
            Localization = _localizationService.Localized.IncontinenceProduct;
            _languagePickerService = Mvx.IoCProvider.Resolve<ILanguagePickerService>();
        }

        private void PopulateAttributesFromModel(IncontinenceProductModel model)
        {
            // For NorthAmerica the product name is the title and the family is shown as the
            // product type. Elsewhere the family is the title and the name is shown as the
            // absorption level. For example, family A and name B in Europe give title A with
            // attribute B.
            var isNorthAmerica = model.MarketCode == MarketModel.MarketType.NorthAmerica;

            Title = isNorthAmerica ? model.Name : model.Family!;
            AttributeKey = isNorthAmerica ? Localization.ProductType : Localization.AbsorptionLevel;
            AttributeValue = isNorthAmerica ? model.Family! : model.Name!;

            Size = model.Size!;
        }

        private void PopulateAttributesFromProductData()
        {
            Title = _market.IsNorthAmericaMarket ? _product.Title : _productFamily.Title;
            AttributeKey = _market.IsNorthAmericaMarket ? Localization.ProductType : Localization.AbsorptionLevel;
            AttributeValue = _market.IsNorthAmericaMarket ? _productFamily.Title : _product.Title;

            Size = _productSize.Title;

            // Only this path takes StripLength from the size; the model constructor copies it from
            // the model instead.
            StripLength = _productSize.StripLength;
        }

        private async Task OpenWebshopLinkAsync()
        {
            // Passes fallbackToDefault: true, then hands whatever URL comes back to
            // BrowserHelper.TryOpenBrowser in external mode.
            var url = await _languagePickerService.GetValueForKey(WebshopLinkKey, fallbackToDefault: true, _localizationService.Localized?.IntroCards);
            await BrowserHelper.TryOpenBrowser(url, null, BrowserLaunchMode.External);
        }

        public IncontinenceProductModel GetModel()
        {
            // An instance built from the catalogue makes a new model on each call from its market,
            // family, product and size. A null Id becomes 0.
            return _model ?? new IncontinenceProductModel
            {
                ProductId = Id ?? 0,
                MarketCode = _market.MarketType,
                Family = _productFamily.Title,
                Name = _product.Title,
                Size = _productSize.Title,
                StripLength = StripLength,
                ThresholdCategory = _productSize.ThresholdCategory,
                PadType = _product.PadType,
                EcpProductId = _productSize.ProductId
            };
        }
    }
}
