/*
 * Supplies the How to use detail screen with two items: onboarding, navigated to with a true
 * parameter and marked First, and the quick guide, marked Last. The HowToUse localization is kept
 * in a field and also exposed through the base HelpDetail Localization override.
 */
using System.Collections.Generic;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.ViewModels.Help;
using Lucy.Core.ViewModels.Onboarding;
using Lucy.Core.ViewModels.QuickGuide;

namespace Lucy.Core.ViewModels.Help
{
    public class HowToUseViewModel : HelpDetailViewModel
    {
        private readonly Localization.HowToUse _localization;

        public HowToUseViewModel()
        {
            _localization = LocalizationService.Localized.HowToUse;
        }

        public override Localization.HelpDetail Localization => _localization;

        protected override IList<HelpItem> PrepareItems()
        {
            return new List<HelpItem>()
            {
                new HelpItem("onboarding_item", _localization.Onboarding, async () => await NavigationService.Navigate<OnboardingRootViewModel, bool>(true), Common.ViewModels.Base.ItemPlacement.First),
                new HelpItem("quick_guide_item", _localization.Quickguide, async () => await NavigationService.Navigate<QuickGuideViewModel>(), Common.ViewModels.Base.ItemPlacement.Last)
            };
        }
    }
}
