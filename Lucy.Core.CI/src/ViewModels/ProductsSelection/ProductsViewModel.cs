/*
 * Screen model for the user's current incontinence product. It loads that product from the
 * selection service on Initialize and on refresh, mirrors it into the shared LucyContext, and
 * offers commands to find, replace or remove it. A successful removal clears the context and
 * publishes an IncontinenceProductChangedMessage. ViewAppearing copies the context's product back,
 * so a product stored there by another screen shows when this one reappears.
 */
using System;
using System.Threading.Tasks;
using Braritra.Shared.Rest.Models;
using Lucy.Core.CI.Messages;
using Lucy.Core.CI.Models;
using Lucy.Core.CI.Services.LucyApi;
using Lucy.Core.Common.Services.Dialogs;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.ViewModels.Base;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;

namespace Lucy.Core.CI.ViewModels.ProductsSelection
{
	public class ProductsViewModel : BaseViewModel
	{
		private readonly LucyContext _lucyContext;
		private readonly IMvxMessenger _messenger;
		private readonly IProductSelectionService _productSelectionService;
		private IncontinenceProduct _incontinenceProduct;
		private bool _isRefreshing;

		public ProductsViewModel(LucyContext lucyContext, IProductSelectionService productSelectionService, IMvxMessenger messenger)
		{
			_lucyContext = lucyContext;
			_productSelectionService = productSelectionService;
			_messenger = messenger;

			Localization = LocalizationService.Localized?.Products;

			MoreInfoCommand = new MvxAsyncCommand(OnMoreInfoAsync);
			// Find always starts the new-product flow, while replacing goes through the edit
			// dialog.
			FindProductCommand = new MvxAsyncCommand(() => OnFindProductAsync(ProductFlowMode.NewProduct));
			EditProductCommand = new MvxAsyncCommand(OnEditProductAsync);
			BackCommand = new MvxAsyncCommand(OnBackAsync);
			RefreshCommand = new MvxAsyncCommand(OnRefreshAsync);
		}

		public bool HasSelectedProduct => IncontinenceProduct != null;

		public IncontinenceProduct IncontinenceProduct
		{
			get => _incontinenceProduct;
			set
			{
				if (SetProperty(ref _incontinenceProduct, value))
				{
					// HasSelectedProduct is derived from IncontinenceProduct, so its change
					// notification is raised here by hand.
					RaisePropertyChanged(nameof(HasSelectedProduct));
				}
			}
		}

		public bool IsRefreshing
		{
			get => _isRefreshing;
			set => SetProperty(ref _isRefreshing, value);
		}

		public Localization.Products Localization { get; }

		public MvxAsyncCommand MoreInfoCommand { get; }

		public MvxAsyncCommand RefreshCommand { get; }

		public MvxAsyncCommand BackCommand { get; }

		public MvxAsyncCommand EditProductCommand { get; }

		public MvxAsyncCommand FindProductCommand { get; }

		public override async Task Initialize()
		{
			await base.Initialize();

			// The first load sets IsLoading, whereas a refresh sets IsRefreshing around the same
			// retrieval.
			IsLoading = true;
			await RetrieveCurrentProductAsync();
			IsLoading = false;
		}

		public override void ViewAppearing()
		{
			base.ViewAppearing();
			IncontinenceProduct = _lucyContext.IncontinenceProduct;
		}

		private Task OnBackAsync()
		{
			_productSelectionService.Dispose();
			return NavigationService.Close(this);
		}

		private async Task OnEditProductAsync()
		{
			var title = string.Format(Localization.EditProductDialogTitle, IncontinenceProduct.Title);
			var subtitle = Localization.EditProductDialogSubtitle;
			var replaceButton = Localization.ReplaceDialogButton;
			var removeButton = Localization.RemoveDialogButton;
			// The primary button opens the replace flow and the secondary button asks to confirm
			// removal. Any other result does nothing.
			var dialogResult = await DialogService.ShowGenericAlert(title, subtitle, replaceButton, null, removeButton, null, true, null);
			switch (dialogResult)
			{
				case DialogResult.PrimaryButton:
					await OnFindProductAsync(ProductFlowMode.ReplaceProduct);
					break;
				case DialogResult.SecondaryButton:
					await ShowDeleteProductDialogAsync();
					break;
			}
		}

		private async Task OnFindProductAsync(ProductFlowMode mode)
		{
			// Product search needs the network, and when offline only a toast is shown.
			if (NetworkConnectivityService.IsReachable)
			{
				await NavigationService.Navigate<FindProductViewModel, ProductFlowMode>(mode);
			}
			else
			{
				DialogService.ShowNetworkProblemsToast();
			}
		}

		private Task OnMoreInfoAsync()
		{
			var title = Localization.MoreInfoDialogTitle;
			var subtitle = Localization.MoreInfoDialogSubtitle;
			return DialogService.ShowAlert(title, subtitle);
		}

		private async Task OnRefreshAsync()
		{
			IsRefreshing = true;
			await RetrieveCurrentProductAsync();
			IsRefreshing = false;
		}

		private async Task RemoveCurrentProductAsync()
		{
			// Without a product id there is nothing to remove, so the call is skipped.
			if (IncontinenceProduct?.Id == null)
				return;

			// Local state and the context are cleared, and the message is sent, only when
			// HandleRequestAsync reports success.
			if (await HandleRequestAsync(Task.Run(async () => await _productSelectionService.RemoveCurrentProductAsync(IncontinenceProduct.Id.Value))))
			{
				IncontinenceProduct = null;
				_lucyContext.IncontinenceProduct = IncontinenceProduct;
				_lucyContext.HasSelectedProduct = false;

				_messenger.Publish(new IncontinenceProductChangedMessage(this));
			}
		}

		private async Task RetrieveCurrentProductAsync()
		{
			var result = await _productSelectionService.GetCurrentProductAsync();
			// Any error goes to HandleRequestError first. A missing result or value then leaves
			// the current product and the context unchanged.
			await HandleRequestError(result?.Error);

			if (result?.Value == null)
				return;

			await Task.Delay(300);

			IncontinenceProduct = new IncontinenceProduct(result.Value);
			_lucyContext.IncontinenceProduct = IncontinenceProduct;
			await RaisePropertyChanged(nameof(HasSelectedProduct));
		}

		private async Task ShowDeleteProductDialogAsync()
		{
			var title = string.Format(Localization.RemoveDialogTitle, IncontinenceProduct.Title);
			var subtitle = Localization.RemoveDialogSubtitle;
			var okButton = Localization.YesRemoveDialogButton;
			// Removal proceeds only after the user confirms.
			var isConfirmed = await DialogService.ShowAlert(title, subtitle, okButton, true, true);

			if (isConfirmed)
			{
				await RemoveCurrentProductAsync();
			}
		}
	}
}
