/*
 * A hardware setup step that shows the attach-indicator video with its localized texts. Its Next
 * command moves on to the connectivity test, and Back comes from the base class.
 */
using System.Threading.Tasks;
using Lucy.Core.Common.Services.Localization;
using static Lucy.Core.Common.Services.Localization.Localization;
using Lucy.Core.Common.ViewModels;

namespace Lucy.Core.CI.ViewModels.Transmitter
{
    /// <summary>
    /// Represents the attach indicator with adapter visual state of the ViewModel.
    /// </summary>
    public class AttachIndicatorViewModel : HardwareSetupBaseViewModel
    {
        public AttachIndicatorViewModel()
            : base(VideoUrls.AttachIndicator)
        {
            Localization = LocalizationService.Localized.AttachIndicator;
        }

        protected override async Task OnNext()
        {
            await NavigationService.Navigate<TestConnectivity.TestConnectivityViewModel>();
        }
    }
}
