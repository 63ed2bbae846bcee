/*
 * Starts the app from scratch, passes onboarding, and signs in through the welcome screen with a
 * new account. It checks that the home screen is shown inside the tabs root and that the security
 * manager holds this user. A second start on the same data folder goes straight to home, which
 * shows the session was kept on disk.
 */
using System.Threading.Tasks;
using Lucy.Core.Common.Security;
using Lucy.Core.ViewModels;
using Lucy.Core.ViewModels.Home;
using Lucy.Core.ViewModels.Onboarding;
using Xunit;

namespace Lucy.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task FirstStartSignsInAndNextStartKeepsTheSession()
        {
            var account = AppDriver.NewAccount();
            var app = await AppDriver.StartAsync();
            await app.Screen<OnboardingRootViewModel>();

            await app.Do("do DoneCommand");
            await app.Screen<WelcomeViewModel>();
            await app.Do("do SignInCommand");
            await app.Do($"set Email {account.Email}");
            await app.Do($"set Password {account.Password}");
            await app.Do("do SignIn");

            await app.Screen<HomeViewModel>();
            // The tabs root is expected as the presenter's second target.
            Assert.IsType<TabsRootViewModel>(app.Host.Presenter.Targets[1]);
            Assert.Equal(account.Email, app.Host.IoC.Resolve<ISecurityManager>().User.Profile.Email);

            // Reuses the first run's data folder, so the sign-in saved there is what lets this
            // start skip onboarding.
            var again = await AppDriver.StartAsync(app.DataFolder);
            await again.Screen<HomeViewModel>();
        }
    }
}
