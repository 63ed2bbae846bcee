/*
 * Drives a four-step cascading picker for market, product family, product and size, and ends by
 * handing an IncontinenceProduct and the flow mode to SelectedProductViewModel. Initialize loads
 * the catalogue through the product selection service, and the market picker stays disabled until
 * the catalogue arrives. Each picker command opens PickerViewModel with the children of the level
 * above. Each property setter clears every level below it and re-evaluates the next command, so a
 * chosen size always belongs to the chosen product, family and market. Prepare sets the continue
 * button text from the flow mode.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Braritra.Shared.Rest.Models;
using Lucy.Core.CI.Models;
using Lucy.Core.CI.Services.LucyApi;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.Dialogs;
using Lucy.Core.Common.ViewModels;
using Lucy.Core.Common.ViewModels.Base;
using MvvmCross.Commands;

namespace Lucy.Core.CI.ViewModels.ProductsSelection
{
    public class FindProductViewModel : BaseViewModel<ProductFlowMode>
    {
        private readonly IProductSelectionService _productSelectionService;
        /// <summary>
        /// Catalogue loaded by RetrieveDataAsync; it stays null until then, which keeps
        /// CanSelectMarket false.
        /// </summary>
        private ProductsListData _productsData;

        /// <summary>
        /// Received in Prepare and forwarded unchanged to SelectedProductViewModel on continue.
        /// </summary>
        private ProductFlowMode _productFlowMode;
        private string _buttonText;
        private Market _market;
        private ProductFamily _productFamily;
        private Product _product;
        private ProductSize _size;

        public FindProductViewModel(IProductSelectionService productSelectionService)
        {
            _productSelectionService = productSelectionService;

            // Assigned in the constructor so that Prepare can already read the button texts from
            // it.
            Localization = LocalizationService.Localized?.FindProduct;

            // Each picker's can-execute mirrors one CanSelect property. The setters below call
            // RaiseCanExecuteChanged so the view re-queries it whenever the level above changes.
            PickMarketCommand = new MvxAsyncCommand(
                () => ShowPickerAsync(PickerMode.Market), () => CanSelectMarket);

            PickProductFamilyCommand = new MvxAsyncCommand(
                () => ShowPickerAsync(PickerMode.Family), () => CanSelectProductFamily);

            PickProductCommand = new MvxAsyncCommand(
                () => ShowPickerAsync(PickerMode.Product), () => CanSelectProduct);

            PickSizeCommand = new MvxAsyncCommand(
                () => ShowPickerAsync(PickerMode.Size), () => CanSelectProductSize);

            // Enabled only once all four levels are chosen; see CanContinue.
            ContinueCommand = new MvxAsyncCommand(OnContinueAsync, () => CanContinue);

            BackCommand = new MvxAsyncCommand(OnBackAsync);
        }

        public string ButtonText
        {
            get => _buttonText;
            set => SetProperty(ref _buttonText, value);
        }

        /// <summary>
        /// Setting a different market resets the three lower levels. Product is cleared before
        /// ProductFamily, and Product's own setter clears Size. Assigning the same market again
        /// makes SetProperty return false, so the lower choices are kept.
        /// </summary>
        public Market Market
        {
            get => _market;
            set
            {
                if (!SetProperty(ref _market, value))
                    return;

                Product = null;
                ProductFamily = null;
                Size = null;

                // ArePickersVisible and ProductTitle depend only on Market, so they are raised
                // here and not from the lower setters.
                RaisePropertyChanged(nameof(CanSelectProductFamily));
                PickProductFamilyCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(ArePickersVisible));
                RaisePropertyChanged(nameof(ProductTitle));
            }
        }

        /// <summary>
        /// A new family clears product and size and re-evaluates the product picker.
        /// </summary>
        public ProductFamily ProductFamily
        {
            get => _productFamily;
            set
            {
                if (!SetProperty(ref _productFamily, value))
                    return;

                Product = null;
                Size = null;

                RaisePropertyChanged(nameof(CanSelectProduct));
                PickProductCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// A new product clears only the size, then re-evaluates the size picker.
        /// </summary>
        public Product Product
        {
            get => _product;
            set
            {
                if (!SetProperty(ref _product, value))
                    return;

                Size = null;

                RaisePropertyChanged(nameof(CanSelectProductSize));
                PickSizeCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Size is the last level, so its only side effect is re-evaluating Continue.
        /// </summary>
        public ProductSize Size
        {
            get => _size;
            set
            {
                if (!SetProperty(ref _size, value))
                    return;

                ContinueCommand.RaiseCanExecuteChanged();
            }
        }

        public bool CanSelectMarket => _productsData != null;
        public bool ArePickersVisible => Market != null;
        /// <summary>
        /// ?? binds tighter than ?:, so this reads (Market?.IsNorthAmericaMarket ?? false) ?
        /// ProductName : AbsorptionLevel. With no market selected the title is AbsorptionLevel.
        /// </summary>
        public string ProductTitle => Market?.IsNorthAmericaMarket ?? false ? Localization.ProductName : Localization.AbsorptionLevel;
        public bool CanSelectProductFamily => Market != null;
        public bool CanSelectProduct => ProductFamily != null;
        public bool CanSelectProductSize => Product != null;

        public Localization.FindProduct Localization { get; }

        public MvxAsyncCommand PickMarketCommand { get; }
        public MvxAsyncCommand PickProductFamilyCommand { get; }
        public MvxAsyncCommand PickProductCommand { get; }
        public MvxAsyncCommand PickSizeCommand { get; }
        public MvxAsyncCommand ContinueCommand { get; }
        public MvxAsyncCommand BackCommand { get; }

        /// <summary>
        /// The catalogue loads after base initialization; if loading fails, the view model closes
        /// itself (see RetrieveDataAsync).
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
            await RetrieveDataAsync();
        }
        
        public override void Prepare(ProductFlowMode parameter)
        {
            _productFlowMode = parameter;
            // Only ReplaceProduct gets the Replace label; every other mode, ReplaceProductType
            // included, shows Continue.
            ButtonText = _productFlowMode == ProductFlowMode.ReplaceProduct ? Localization.Replace : Localization.Continue;
        }

        private Task OnBackAsync()
        {
            // Disposes the selection service before closing; RetrieveDataAsync also takes this
            // path when loading fails.
            _productSelectionService.Dispose();
            return NavigationService.Close(this);
        }

        private async Task OnContinueAsync()
        {
            // All four values are non-null here because ContinueCommand is gated by CanContinue.
            var incontinenceProduct = new IncontinenceProduct(Market, ProductFamily, Product, Size);
            await NavigationService.Navigate<SelectedProductViewModel, (IncontinenceProduct, ProductFlowMode)>((incontinenceProduct, _productFlowMode));
        }

        private async Task ShowPickerAsync(PickerMode mode)
        {
            // Family, Product and Size dereference the level above without a null check. Their
            // commands can only execute once that level is set, through the CanSelect properties.
            IEnumerable<SelectionListItem> itemList = mode switch
            {
                PickerMode.Market => _productsData?.Markets,
                PickerMode.Family => Market.ProductFamilies,
                PickerMode.Product => ProductFamily.Products,
                PickerMode.Size => Product.Sizes,
                _ => throw new InvalidOperationException()
            };

            // A null result means the picker closed without a choice, and every selection stays as
            // it was.
            var result = await NavigationService.Navigate<PickerViewModel, IEnumerable<SelectionListItem>, SelectionListItem>(itemList);
            if (result == null)
                return;

            switch (mode)
            {
                case PickerMode.Market:
                    // ClearSelections runs on the previously chosen item before it is replaced.
                    // The as cast yields null for a result of another type, which clears that
                    // level and the ones below it.
                    Market?.ClearSelections();
                    Market = result as Market;
                    break;

                case PickerMode.Family:
                    ProductFamily?.ClearSelections();
                    ProductFamily = result as ProductFamily;
                    break;

                case PickerMode.Product:
                    Product?.ClearSelections();
                    Product = result as Product;
                    break;

                case PickerMode.Size:
                    Size?.ClearSelections();
                    Size = result as ProductSize;
                    break;
            }

            // Re-evaluates Continue after every successful pick, whether or not the Size setter
            // registered a change.
            ContinueCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Requires every level. Clearing an upper level nulls the ones below it, so in practice
        /// this comes down to Size being set.
        /// </summary>
        private bool CanContinue => Market != null && ProductFamily != null && Product != null && Size != null;

        /// <summary>
        /// result is captured by the lambda inside Task.Run and is read only after
        /// HandleRequestAsync reports success. A successful response whose Value is null is treated
        /// like a failure and closes the screen.
        /// </summary>
        private async Task RetrieveDataAsync()
        {
            ResponseData<ProductsListData> result = null;
            Task<ResponseData<ProductsListData>> request = Task.Run(async () => result = await _productSelectionService.GetProductsDataAsync());
            if (await HandleRequestAsync(request, ErrorAction.Alert) && result.Value != null)
            {
                _productsData = result.Value;
                // Enables the market picker now that markets exist.
                await RaisePropertyChanged(nameof(CanSelectMarket));
                PickMarketCommand.RaiseCanExecuteChanged();
            }
            else
            {
                await OnBackAsync();
            }
        }

        /// <summary>
        /// Selects which list ShowPickerAsync shows and which property receives the picked item.
        /// </summary>
        enum PickerMode
        {
            Market,
            Family,
            Product,
            Size,
        }
    }
}
