/*
 * Holds one onboarding page's localized texts and its position, which the root view model numbers
 * from 1 to 4.
 */
using Lucy.Core.Common.Services.Localization;
using MvvmCross.ViewModels;

namespace Lucy.Core.ViewModels.Onboarding
{
    public class OnboardingStepViewModel : MvxViewModel
    {
        public Localization.OnboardingStep Localization { get; }
        public int Index { get; }


        public OnboardingStepViewModel(Localization.OnboardingStep localization,
            int index)
        {
            Localization = localization;
            Index = index;
        }
    }
}
