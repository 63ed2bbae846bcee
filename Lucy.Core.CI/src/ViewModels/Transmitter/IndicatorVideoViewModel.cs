using System.Threading.Tasks;
using Lucy.Core.Common.Services.Localization;
using static Lucy.Core.Common.Services.Localization.Localization;
using Lucy.Core.Common.ViewModels;
using MvvmCross;
using MvvmCross.ViewModels;
using System;

namespace Lucy.Core.CI.ViewModels.Transmitter
{
    /// <summary>
    /// Represents the indicator video visual state of the ViewModel.
    /// </summary>
    public class IndicatorVideoViewModel : HardwareSetupBaseViewModel<IndicatorVideo>, IMvxViewModel<bool>
    {
        /// <summary>
        /// Resolved from the IoC container at construction rather than injected through the
        /// constructor.
        /// </summary>
        protected readonly LucyContext LucyContext = Mvx.IoCProvider.Resolve<LucyContext>();

        /// <inheritdoc />
        public IndicatorVideoViewModel(ILocalizationService localizationService)
            : base(VideoUrls.FormatUrl(localizationService.Localized.IndicatorVideo.VideoFileName))
        {
            Localization = localizationService.Localized.IndicatorVideo;
        }

        /// <summary>
        /// Defines if the navigate to next button is shown to user
        /// </summary>
        public bool HideNextButton { get; private set; }

        protected override async Task OnNext()
        {
            // Set before navigating, so later steps (CodeRegistered, TestConnectivity) send the
            // user to add a product when none is selected.
            LucyContext.IsSettingUpChangeIndicator = true;
            await NavigationService.Navigate<SetupGatewayViewModel>();
        }

        /// <inheritdoc />
        public void Prepare(bool hideNextButton)
        {
            // Only stored here. The view reads it to hide the Next button.
            HideNextButton = hideNextButton;
        }
    }
}
