/*
 * A hardware setup step that shows the assemble-indicator video with its localized texts. Its Next
 * command moves on to the attach step, and Back comes from the base class.
 */
using System.Threading.Tasks;
using Lucy.Core.Common.Services.Localization;
using static Lucy.Core.Common.Services.Localization.Localization;
using Lucy.Core.Common.ViewModels;

namespace Lucy.Core.CI.ViewModels.Transmitter
{
    /// <summary>
    /// Represents the assemble indicator visual state of the ViewModel.
    /// </summary>
    public class AssembleIndicatorViewModel : HardwareSetupBaseViewModel
    {
        public AssembleIndicatorViewModel()
            : base(VideoUrls.AssembleIndicator)
        {
            Localization = LocalizationService.Localized.AssembleIndicator;
        }

        protected override async Task OnNext()
        {
            await NavigationService.Navigate<AttachIndicatorViewModel>();
        }
    }
}
