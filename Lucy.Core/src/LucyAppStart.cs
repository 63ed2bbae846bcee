/*
 * Chooses the first screen at launch from the stored onboarding flag: the welcome screen once
 * onboarding is done, otherwise the onboarding flow after signing out.
 */
using System.Threading.Tasks;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.Storage;
using Lucy.Core.ViewModels;
using Lucy.Core.ViewModels.Onboarding;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Lucy.Core
{
    public class LucyAppStart
        : MvxAppStart
    {
        private readonly ILocalSettings _localSettings;
        private readonly ISecurityManager _securityManager;
        

        public LucyAppStart(IMvxApplication application, IMvxNavigationService navigationService, ILocalSettings localSettings, ISecurityManager securityManager
            ) : base(application,
                     navigationService)
        {
            _localSettings = localSettings;
            _securityManager = securityManager;
        }

        protected override Task NavigateToFirstViewModel(object hint = null)
        {
            // The flag is read from local settings on every launch, so clearing it sends the user
            // back to onboarding.
            if (_localSettings.OnboardingDone)
            {
                return NavigationService.Navigate<WelcomeViewModel>();
               
            }
            else
            {
                // Logging out first means onboarding starts with no signed-in user, even if one
                // remained from earlier use.
                _securityManager.Logout();

                return NavigationService.Navigate<OnboardingRootViewModel>();
               
            }
        }
    }
}
