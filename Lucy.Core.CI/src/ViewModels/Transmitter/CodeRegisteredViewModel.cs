/*
 * A milestone screen shown once a code is registered, with InsertBatteryViewModel as its type
 * argument. Its secondary action depends on the current setup progress.
 */
using System.Threading.Tasks;
using static Lucy.Core.Common.Services.Localization.Localization;
using Lucy.Core.Common.Utilities;

namespace Lucy.Core.CI.ViewModels.Transmitter
{
    public class CodeRegisteredViewModel : MilestoneViewModel<InsertBatteryViewModel>
    {
        /// <inheritdoc />
        public override MilestoneBase Localization => LocalizationService.Localized.CodeRegistered;

        /// <inheritdoc />
        public override string SecondaryButtonText => LocalizationService.Localized.CodeRegistered.SecondaryButtonText;

        /// <inheritdoc />
        protected override Task OnSecondaryAsync()
        {
            // While a change indicator is being set up and no product has been chosen yet, the
            // secondary action leads to adding a product; in every other case it returns to the
            // root.
            if (Progress.IsSettingUpChangeIndicator && !LucyContext.HasSelectedProduct)
            {
                return NavigationService.Navigate<AddProductViewModel>();
            }

            return NavigationService.PopToRoot();
        }
    }
}
