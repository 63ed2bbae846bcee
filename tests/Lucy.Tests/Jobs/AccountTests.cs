/*
 * Drives the whole app through AppDriver against the in-process service for the account journeys,
 * reading results from the screen on top, the printed output and the service's store. Steps are
 * console lines (do, set, tab), and app.Answer queues replies for alerts ahead of the step that
 * shows them. The store is also changed directly to expire codes or tokens or change versions, and
 * versions changed on it are restored in finally because one server serves every test. Starting
 * again on an earlier data folder reopens the app with its saved session.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Braritra.Shared.Rest.Exceptions;
using Lucy.Core.CI;
using Lucy.Core.Common.Messages;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Common.Services.Storage;
using Lucy.Core.Common.ViewModels.SignIn;
using Lucy.Core.Services.Notes;
using Lucy.Core.ViewModels;
using Lucy.Core.ViewModels.Home;
using Lucy.Core.ViewModels.Menu.MyAccount;
using Lucy.Core.ViewModels.NewAccount;
using Lucy.Core.ViewModels.NewAccount.CountrySelection;
using Lucy.Core.ViewModels.QuickGuide;
using Lucy.Core.ViewModels.ResetPassword;
using Lucy.Core.ViewModels.SignIn;
using MvvmCross.Plugin.Messenger;
using Xunit;

namespace Lucy.Tests.Jobs
{
    /// <summary>
    /// Welcome, sign in, re-enter password, create an account, reset a password, quick guide, the session and sign-out.
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// Resolved from each app's own container, since every start builds a new host.
        /// </summary>
        private static LocalizationData Texts(AppDriver app) => app.Host.IoC.Resolve<ILocalizationService>().Localized;

        /// <summary>
        /// Takes a new user from onboarding to the code screen: country by search and first match,
        /// then name, email and terms.
        /// </summary>
        private static async Task<AppDriver> StartSignUpAsync(string email)
        {
            var app = await AppDriver.StartAsync();
            await app.Do("do DoneCommand");
            await app.Do("do CreateAccountCommand");
            // Not awaited yet: the pick finishes only when the picker returns a choice, so the
            // test must work the picker first.
            var picking = app.Do("do PickCountryCommand");
            await app.Screen<CountryPickerViewModel>();
            await app.Do("set SearchText neth");
            await app.Do("do ItemSelectedCommand Items 0");
            await picking;
            await app.Do("do ContinueCommand");
            await app.Do("set Name Anna Jansen");
            await app.Do($"set Email {email}");
            // Queued before the next steps so the prompts they raise do not wait on the console.
            app.Answer("1", "1");
            await app.Do("do ShowTermsAndConditions");
            await app.Do("do Continue");
            await app.Screen<NewAccountCodeViewModel>();
            return app;
        }

        /// <summary>
        /// Enters the code the service mailed, then tries a lower-case-only password to see the
        /// complexity message before one that the validator and service both take, ending on the
        /// quick guide.
        /// </summary>
        private static async Task<QuickGuideViewModel> FinishSignUpAsync(AppDriver app, string email)
        {
            // The store keeps the last code it sent to each address.
            await app.Do("set Code " + AppDriver.Store.LastCodeSentTo(email));
            await app.Do("do VerifyCode");
            var password = await app.Screen<NewPasswordViewModel>();
            await app.Do("set Password sunflower");
            await app.Do("set PasswordConfirmation sunflower");
            await app.Do("do Continue");
            // sunflower lacks more than one kind of character, so Continue stays on this screen
            // with the complexity message.
            Assert.Equal(Texts(app).NewPassword.ComplexRequirement, password.PasswordErrorMessage);

            // One kind of character may be missing (ValidationResultExtensions): the service takes it too.
            await app.Do("set Password sunflower42!");
            await app.Do("set PasswordConfirmation sunflower42!");
            app.Answer("0"); // closes the alert of a refusal, if one came, so that the test fails instead of waiting
            await app.Do("do Continue");
            return await app.Screen<QuickGuideViewModel>();
        }

        /// <summary>
        /// A GUID keeps each address unused on the server, which lives for the whole test run.
        /// </summary>
        private static string NewEmail() => $"new.{System.Guid.NewGuid():N}@example.com";

        /// <summary>
        /// A saved session with a newer version on the service: the second start is offered the
        /// optional update, answered with choice 2, and still reaches Home; the third start on the
        /// same folder gets no offer, so it is made once.
        /// </summary>
        [Fact]
        public async Task WelcomeOffersTheNewVersionOnceAndSignsInTheSavedSession()
        {
            var app = await AppDriver.SignedInAsync(AppDriver.NewAccount());
            var latest = AppDriver.Store.LatestAppVersion;
            // Restored in finally, since every test shares this server.
            AppDriver.Store.LatestAppVersion = "1.1.0";
            try
            {
                var again = await AppDriver.StartAsync(app.DataFolder);
                again.Answer("2");
                await again.Screen<HomeViewModel>();
                Assert.Contains(Texts(again).Dialogs.UpdateOptionalTitle, again.Output);

                var third = await AppDriver.StartAsync(app.DataFolder);
                await third.Screen<HomeViewModel>();
                Assert.DoesNotContain(Texts(third).Dialogs.UpdateOptionalTitle, third.Output);
            }
            finally
            {
                AppDriver.Store.LatestAppVersion = latest;
            }
        }

        /// <summary>
        /// An API version the app cannot meet makes the welcome ask for a required update; the
        /// answer queued before onboarding answers it, and the test waits for the [store] line
        /// printed when the store opens.
        /// </summary>
        [Fact]
        public async Task WelcomeAsksForTheUpdateTheServiceRequires()
        {
            var version = AppDriver.Store.ReferenceData.ApiVersion;
            AppDriver.Store.ReferenceData.ApiVersion = "9.9";
            try
            {
                var app = await AppDriver.StartAsync();
                app.Answer("1");
                await app.Do("do DoneCommand");
                await AppDriver.Until(() => app.Output.Contains("[store]"), app.Output);
                Assert.Contains(Texts(app).Dialogs.UpdateRequiredTitle, app.Output);
            }
            finally
            {
                AppDriver.Store.ReferenceData.ApiVersion = version;
            }
        }

        [Fact]
        public async Task SignInShowsMistakesThenOpensTheTabs()
        {
            var account = AppDriver.NewAccount();
            var app = await AppDriver.StartAsync();
            await app.Do("do DoneCommand");
            await app.Do("do SignInCommand");
            var signIn = await app.Screen<SignInViewModel>();
            await app.Do("set Email anna@example");
            await app.Do("set Password x");
            await app.Do("do SignIn");
            Assert.Equal(Texts(app).ValidationErrors.IncorrectEmailFormat, signIn.EmailErrorMessage);

            await app.Do($"set Email {account.Email}");
            await app.Do("set Password Wrong42!");
            await app.Do("do SignIn");
            Assert.True(signIn.EmailHasError);
            // A wrong password marks the email field too, but the failure text is shown under the
            // password.
            Assert.Equal(Texts(app).SignIn.SignInFailedError, signIn.PasswordErrorMessage);

            await app.Do($"set Password {account.Password}");
            await app.Do("do SignIn");
            await app.Screen<HomeViewModel>();
        }

        /// <summary>
        /// false: only access tokens expire, so the saved refresh token gets a new one without
        /// asking; true: refresh tokens expire as well and the app asks for the password of the
        /// saved email.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task ExpiredAccessTokenIsRefreshedOnceAndRefusedRefreshAsksForThePassword(bool refreshRefused)
        {
            var account = AppDriver.NewAccount();
            var app = await AppDriver.SignedInAsync(account);
            var token = app.Host.IoC.Resolve<ISecurityManager>().User.Identity.AccessToken;
            // The access token is not written to the plain preferences file.
            Assert.DoesNotContain(token, File.ReadAllText(Path.Combine(app.DataFolder, "preferences.json")));
            AppDriver.Store.ExpireAccessTokens();
            if (refreshRefused)
            {
                AppDriver.Store.ExpireRefreshTokens();
            }

            var again = await AppDriver.StartAsync(app.DataFolder);
            if (refreshRefused)
            {
                var reEnter = await again.Screen<ReEnterPasswordViewModel>();
                Assert.Equal(account.Email, reEnter.Email);
                await again.Do("set Password Wrong42!");
                await again.Do("do SignIn");
                // The re-enter screen has its own failure text, apart from the sign-in screen's.
                Assert.Equal(Texts(again).ReEnterPassword.SignInFailedError, reEnter.PasswordErrorMessage);
                await again.Do($"set Password {account.Password}");
                await again.Do("do SignIn");
            }

            await again.Screen<HomeViewModel>();
            // Either way the session goes on with a new access token.
            Assert.NotEqual(token, again.Host.IoC.Resolve<ISecurityManager>().User.Identity.AccessToken);
        }

        [Fact]
        public async Task CreateAnAccountFromCountryToQuickGuide()
        {
            var email = NewEmail();
            var app = await StartSignUpAsync(email);
            // The welcome mail is sent by the time the code screen shows.
            Assert.Contains("Hello Anna Jansen", AppDriver.Store.LastMessageTo(email).Text);

            await FinishSignUpAsync(app, email);
            var user = AppDriver.Store.FindUser(email);
            Assert.Equal(("Anna Jansen", "NL"), (user.Name, user.Country));
            // Still a new account here; closing the quick guide clears it.
            Assert.True(app.Host.IoC.Resolve<LucyContext>().IsNewAccount);
        }

        [Theory]
        [InlineData("wrong")]
        [InlineData("expired")]
        [InlineData("taken")]
        public async Task VerificationCodeResultDecidesTheNextStep(string situation)
        {
            // taken signs up with an address the service already holds.
            var email = situation == "taken" ? AppDriver.NewAccount().Email : NewEmail();
            var app = await StartSignUpAsync(email);
            var code = AppDriver.Store.LastCodeSentTo(email);
            var texts = Texts(app).NewAccountCode;
            if (situation == "expired")
            {
                AppDriver.Store.ExpireVerificationCodes();
            }

            app.Answer("1", "1");
            // Any six digits other than the real code count as wrong: 000000, or 111111 when the
            // real code is 000000.
            await app.Do("set Code " + (situation == "wrong" ? (code == "000000" ? "111111" : "000000") : code));
            await app.Do("do VerifyCode");

            switch (situation)
            {
                case "wrong":
                    Assert.Equal(texts.WrongCode, ((NewAccountCodeViewModel)app.Top).CodeErrorMessage);
                    break;
                case "expired":
                    Assert.Contains(texts.NewCodeRequired, app.Output);
                    // The service mailed a fresh code, so the last one differs.
                    Assert.NotEqual(code, AppDriver.Store.LastCodeSentTo(email));
                    break;
                default:
                    // Verifying a taken address leads to reset password for it.
                    Assert.Equal(email, (await app.Screen<ResetPasswordViewModel>()).Email);
                    break;
            }
        }

        [Fact]
        public async Task CodeExpiredBeforeThePasswordGoesBackToNameAndEmail()
        {
            var email = NewEmail();
            var app = await StartSignUpAsync(email);
            await app.Do("set Code " + AppDriver.Store.LastCodeSentTo(email));
            await app.Do("do VerifyCode");
            await app.Screen<NewPasswordViewModel>();
            // The code expires after it was accepted but before the password is set.
            AppDriver.Store.ExpireVerificationCodes();

            await app.Do("set Password Sunflower42!");
            await app.Do("set PasswordConfirmation Sunflower42!");
            app.Answer("1");
            await app.Do("do Continue");

            await app.Screen<NewAccountViewModel>();
            Assert.Contains(Texts(app).Dialogs.SessionExpired, app.Output);
            // The service refuses the password, so after the session-expired alert the sign-up
            // starts over at name and email with no user made.
            Assert.Null(AppDriver.Store.FindUser(email));
        }

        [Fact]
        public async Task ResetAForgottenPasswordSignsIn()
        {
            var account = AppDriver.NewAccount();
            var app = await AppDriver.StartAsync();
            await app.Do("do DoneCommand");
            await app.Do("do SignInCommand");
            await app.Do("do ForgotPassword");
            await app.Do($"set Email {account.Email}");
            // Queued for the prompt that sending the code shows.
            app.Answer("1");
            await app.Do("do SendVerificationCode");
            await app.Screen<ResetPasswordCodeViewModel>();

            await app.Do("set Code " + AppDriver.Store.LastCodeSentTo(account.Email));
            await app.Do("do VerifyCode");
            await app.Screen<SetNewPasswordViewModel>();
            await app.Do("set Password Tulip42!x");
            await app.Do("set PasswordConfirmation Tulip42!x");
            await app.Do("do Continue");

            await app.Screen<HomeViewModel>();
            var authentication = app.Host.IoC.Resolve<IAuthenticationService>();
            Assert.NotNull(await authentication.AuthenticateAsync(account.Email, "Tulip42!x"));
            // The new password authenticates and the old one is refused, so the change reached the
            // service, not just the app.
            await Assert.ThrowsAsync<InvalidCredentialException>(() => authentication.AuthenticateAsync(account.Email, account.Password));
        }

        [Fact]
        public async Task QuickGuideStepsAndClosesToTheTabs()
        {
            var email = NewEmail();
            var app = await StartSignUpAsync(email);
            var guide = await FinishSignUpAsync(app, email);

            // Forward twice and back once lands on the second step, the loved-one step, with the
            // welcome and change-indicator steps hidden.
            await app.Do("do NextStepCommand");
            await app.Do("do NextStepCommand");
            await app.Do("do PreviousStepCommand");
            Assert.True(guide.ShowLovedOneStep && !guide.ShowWelcomeStep && !guide.ShowChangeIndicatorStep);
            await app.Do("do CloseGuideCommand");

            await app.Screen<HomeViewModel>();
            // The presenter's second target is the tabs root; its bottom items must match the ones
            // the guide showed.
            var tabs = (TabsRootViewModel)app.Host.Presenter.Targets[1];
            Assert.Equal(tabs.BottomNavigationItems.Select(i => i.Type), guide.BottomNavigationItems.Select(i => i.Type));
            // Closing the guide ends the new-account state set during sign-up.
            Assert.False(app.Host.IoC.Resolve<LucyContext>().IsNewAccount);
        }

        [Fact]
        public async Task SignOutClearsTheSessionAndReturnsToWelcome()
        {
            var app = await AppDriver.SignedInAsync(AppDriver.NewAccount());
            var messenger = app.Host.IoC.Resolve<IMvxMessenger>();
            var notes = app.Host.IoC.Resolve<IOfflineNotesStorageService>();
            // A note not yet sent, so signing out must warn about pending items and drop it.
            notes.OfflineNotes.Add(new Note("Not sent yet"));
            // Signed in, the app listens for notifications; sign-out must stop that.
            Assert.True(messenger.HasSubscriptionsFor<NotificationReceivedMessage>());

            await app.Do("tab 3");
            await app.Do("do Items.0.Items.0.ItemTapCommand");
            await app.Screen<MyAccountViewModel>();
            // For the prompts signing out shows, including the pending-items alert asserted below.
            app.Answer("1", "1");
            await app.Do("do LogoutCommand");

            await app.Screen<WelcomeViewModel>();
            Assert.Contains(Texts(app).Dialogs.CancelPendingItemsTitle, app.Output);
            Assert.False(app.Host.IoC.Resolve<ISecurityManager>().User.Identity.IsAuthenticated);
            // No saved identity is left, so a later start would not sign in on its own.
            Assert.Null(await app.Host.IoC.Resolve<ILocalSettings>().GetIdentityAsync());
            Assert.Empty(notes.OfflineNotes);
            Assert.False(messenger.HasSubscriptionsFor<NotificationReceivedMessage>());
        }
    }
}
