/*
 * Offers the user the option of adding a product during transmitter setup. Continue opens product
 * search with the transmitter flow mode, Skip asks for confirmation and returns to the root of the
 * navigation stack, and Back closes only this screen.
 */
using System.Threading.Tasks;
using Lucy.Core.CI.ViewModels.ProductsSelection;
using Lucy.Core.Common.Services.Localization;
using static Lucy.Core.Common.Services.Localization.Localization;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Common.Utilities;
using MvvmCross.Commands;

namespace Lucy.Core.CI.ViewModels.Transmitter
{
    /// <summary>
    /// Represents the add product visual state of the ViewModel.
    /// </summary>
    public class AddProductViewModel : BaseViewModel
    {
        public AddProductViewModel()
        {
            Localization = LocalizationService.Localized.AddProduct;

            ContinueCommand = new MvxAsyncCommand(OnContinueAsync);
            SkipCommand = new MvxAsyncCommand(OnSkipAsync);
            BackCommand = new MvxAsyncCommand(OnBackAsync);
        }

        private Task OnBackAsync()
        {
            return NavigationService.Close(this);
        }

        /// <summary>
        /// The stack is popped only when the alert returns true; a declined dialog leaves the user
        /// on this screen.
        /// </summary>
        private async Task OnSkipAsync()
        {
            var title = Localization.DialogTitle;
            var description = Localization.DialogSubtitle;
            var buttonText = Localization.DialogButtonText;

            if (await DialogService.ShowAlert(title, description, buttonText))
            {
                await NavigationService.PopToRoot();
            }
        }

        private Task OnContinueAsync()
        {
            // ProductFlowMode.TransmitterFlow is passed to FindProductViewModel as its navigation
            // parameter.
            return NavigationService.Navigate<FindProductViewModel, ProductFlowMode>(ProductFlowMode.TransmitterFlow);
        }

        public Localization.AddProduct Localization { get; }

        public MvxAsyncCommand ContinueCommand { get; }

        public MvxAsyncCommand SkipCommand { get; }

        public MvxAsyncCommand BackCommand { get; }
    }
}
