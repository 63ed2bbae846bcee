/*
 * Runs onboarding as a pager over four step view models and decides what finishing it means.
 * MvvmCross passes a flag to Prepare before the view model starts; when the flag is set, finishing
 * only closes the pager, otherwise it records in local settings that onboarding is done and moves
 * on to the welcome screen.
 */
using System;
using System.Threading.Tasks;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.Storage;
using Lucy.Core.Common.ViewModels.Base;
using MvvmCross.ViewModels;

namespace Lucy.Core.ViewModels.Onboarding
{
    public class OnboardingRootViewModel : BasePagerViewModel, IMvxViewModel<bool>
    {
        private readonly ILocalSettings _localSettings;

        /// <summary>
        /// False unless Prepare is given true, so by default finishing records completion and
        /// navigates on.
        /// </summary>
        public bool CanClose { get; private set; }
        public Localization.Onboarding Localization { get; }

        public OnboardingRootViewModel(ILocalSettings localSettings)
        {
            _localSettings = localSettings;
            
            Localization = LocalizationService.Localized.Onboarding;

            PresentedViewModels = new[]
            {
                new OnboardingStepViewModel(LocalizationService.Localized.OnboardingStep1, 1),
                new OnboardingStepViewModel(LocalizationService.Localized.OnboardingStep2, 2),
                new OnboardingStepViewModel(LocalizationService.Localized.OnboardingStep3, 3),
                new OnboardingStepViewModel(LocalizationService.Localized.OnboardingStep4, 4)
            };
        }

        public void Prepare(bool canClose)
        {
            CanClose = canClose;
        }
        
        protected override async Task OnDone()
        {
            if (CanClose)
            {
                await NavigationService.Close(this);
            }
            else
            {
                // The flag is stored before navigating, so it stays set even if the navigation
                // fails.
                _localSettings.OnboardingDone = true;
                await NavigationService.Navigate<WelcomeViewModel>();
            }
        }
    }
}
