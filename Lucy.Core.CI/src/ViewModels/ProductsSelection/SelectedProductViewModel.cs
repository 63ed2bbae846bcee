/*
 * Confirmation screen for a product chosen in the selection flow. Prepare receives the product and
 * the flow mode and picks the button text: the replace text for the two replace modes, the add
 * text otherwise. AddProductCommand registers the product, stores the returned id on it, updates
 * LucyContext, publishes an IncontinenceProductChangedMessage and then navigates according to the
 * mode.
 */
using System.Threading.Tasks;
using Lucy.Core.CI.Messages;
using Lucy.Core.CI.Models;
using Lucy.Core.CI.Services.LucyApi;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Utilities;
using Lucy.Core.Common.ViewModels.Base;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;

namespace Lucy.Core.CI.ViewModels.ProductsSelection
{
	public class SelectedProductViewModel : BaseViewModel<(IncontinenceProduct incontinenceProduct, ProductFlowMode productFlowMode)>
	{
		private readonly LucyContext _lucyContext;
		private readonly IProductSelectionService _productSelectionService;
		private readonly IMvxMessenger _messenger;
		private ProductFlowMode _productFlowMode;
		private string _buttonText;

		public SelectedProductViewModel(LucyContext lucyContext, IProductSelectionService productSelectionService, IMvxMessenger messenger)
		{
			_lucyContext = lucyContext;
			_productSelectionService = productSelectionService;
			_messenger = messenger;

			Localization = LocalizationService.Localized.SelectedProduct;

			BackCommand = new MvxAsyncCommand(OnBackAsync);
			AddProductCommand = new MvxAsyncCommand(OnAddProduct);
		}

		private Task OnBackAsync()
		{
			_productSelectionService.Dispose();
			return NavigationService.Close(this);
		}

		private async Task OnAddProduct()
		{
			// The id is written onto this same product object inside the task, so it is already
			// set when the context takes the product below. A null response leaves the id null.
			if (await HandleRequestAsync(Task.Run(async () =>
			{
				var response = await _productSelectionService.RegisterProductAsync(IncontinenceProduct);
				IncontinenceProduct.Id = response?.Value;
				return response;
			})))
			{
				_lucyContext.IncontinenceProduct = IncontinenceProduct;
				_lucyContext.HasSelectedProduct = true;
				_messenger.Publish(new IncontinenceProductChangedMessage(this));
				// New-product and change-type flows return to the products list, replace flows go
				// back to the root, and the transmitter flow moves on to its product-added screen.
				// Any other mode stays on this screen.
				switch (_productFlowMode)
				{
					case ProductFlowMode.NewProduct:
					case ProductFlowMode.ChangeProductType:
						await NavigationService.PopTo(typeof(ProductsViewModel));
						break;
					case ProductFlowMode.ReplaceProduct:
					case ProductFlowMode.ReplaceProductType:
						await NavigationService.PopToRoot();
						break;
					case ProductFlowMode.TransmitterFlow:
						await NavigationService.Navigate<Transmitter.ProductAddedViewModel>();
						break;
				}
			}
		}
		
		public Localization.SelectedProduct Localization { get; }

		public IncontinenceProduct IncontinenceProduct { get; private set; }

		public MvxAsyncCommand AddProductCommand { get; }

		public MvxAsyncCommand BackCommand { get; }

		public string ButtonText
		{
			get => _buttonText;
			set => SetProperty(ref _buttonText, value);
		}
	
		public override void Prepare((IncontinenceProduct incontinenceProduct, ProductFlowMode productFlowMode) parameter)
		{
			IncontinenceProduct = parameter.incontinenceProduct;
			_productFlowMode = parameter.productFlowMode;
			ButtonText = _productFlowMode == ProductFlowMode.ReplaceProduct || _productFlowMode == ProductFlowMode.ReplaceProductType
				? Localization.Replace : Localization.AddProduct;
		}
	}
}
