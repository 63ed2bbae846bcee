using System.Threading.Tasks;
using Lucy.Core.Common.Services.Localization;
using static Lucy.Core.Common.Services.Localization.Localization;
using Lucy.Core.Common.ViewModels;
using MvvmCross.ViewModels;

namespace Lucy.Core.CI.ViewModels.Transmitter
{
    /// <summary>
    /// Represents the insert battery visual state of the ViewModel.
    /// </summary>
    public class InsertBatteryViewModel : HardwareSetupBaseViewModel, IInsertBatteryViewModel, IMvxViewModel<bool>
    {
        /// <summary>
        /// Battery step of the setup. A true navigation parameter hides the Next button.
        /// </summary>
        public InsertBatteryViewModel()
            : base(VideoUrls.InsertBattery)
        {
            Localization = LocalizationService.Localized.InsertBattery;
        }

        protected override async Task OnNext()
        {
            // Next continues to AssembleIndicatorViewModel.
            await NavigationService.Navigate<AssembleIndicatorViewModel>();
        }

        /// <summary>
        /// Defines if the navigate to next button is shown to user
        /// </summary>
        public bool HideNextButton { get; private set; }

        /// <inheritdoc />
        public void Prepare(bool parameter)
        {
            HideNextButton = parameter;
        }
    }
}
