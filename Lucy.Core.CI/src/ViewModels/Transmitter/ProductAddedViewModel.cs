/*
 * Milestone shown after a product is added. The primary button returns to the root of the
 * navigation stack, and the secondary one reopens FindProductViewModel in ReplaceProductType mode.
 */
using System.Threading.Tasks;
using Lucy.Core.CI.ViewModels.ProductsSelection;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Utilities;

namespace Lucy.Core.CI.ViewModels.Transmitter
{
    public class ProductAddedViewModel : MilestoneViewModel<SetupGatewayViewModel>
    {
        /// <summary>
        /// Replaces the inherited navigation to SetupGatewayViewModel, so the type argument is not
        /// used for navigation here.
        /// </summary>
        protected override Task OnPrimaryAsync()
        {
            return NavigationService.PopToRoot();
        }

        protected override Task OnSecondaryAsync()
        {
            return NavigationService.Navigate<FindProductViewModel, ProductFlowMode>(ProductFlowMode.ReplaceProductType);
        }
        
        public override string SecondaryButtonText => LocalizationService.Localized.ProductAdded.SecondaryButtonText;
        public override Localization.MilestoneBase Localization => LocalizationService.Localized.ProductAdded;
    }
}
