/*
 * Milestone shown after a successful connection test; the primary button either continues to
 * adding a product or returns to the root.
 */
using System.Threading.Tasks;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Utilities;

namespace Lucy.Core.CI.ViewModels.Transmitter.TestConnectivity
{
    public class TransmitterConnectedViewModel : MilestoneViewModel
    {
        protected override Task OnPrimaryAsync()
        {
            // Continues to AddProductViewModel only while a change indicator is being set up and
            // no product has been selected, matching the set-up-later branch in
            // TestConnectivityViewModel.
            if (Progress.IsSettingUpChangeIndicator && !this.LucyContext.HasSelectedProduct)
            {
                return NavigationService.Navigate<AddProductViewModel>();
            }
            return NavigationService.PopToRoot();
        }
        public override Localization.MilestoneBase Localization => LocalizationService.Localized.TransmitterConnected;
    }
}
