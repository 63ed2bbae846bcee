/*
 * Tests my account, care advice, the survey and the content language by driving screens with text
 * commands and then checking the shared store, the settings and the output. MyAccountAsync is the
 * common entry: it signs in, opens the first item of the first group on tab 3, and waits for my
 * account. DutchPhoneNumbers signs in once and shares its phone-number service among the phone
 * theory rows. Tests queue dialog answers with Answer before the command that asks.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Common.Services.Storage;
using Lucy.Core.Common.ViewModels;
using Lucy.Core.Common.ViewModels.LanguagePicker;
using Lucy.Core.Services.Misc;
using Lucy.Core.ViewModels;
using Lucy.Core.ViewModels.CareAdvice;
using Lucy.Core.ViewModels.Home;
using Lucy.Core.ViewModels.Menu.MyAccount;
using Lucy.Core.ViewModels.NewAccount.CountrySelection;
using Lucy.Core.ViewModels.Survey;
using Xunit;

namespace Lucy.Tests.Jobs
{
    /// <summary>
    /// My account (J19), care advice (J21), the feedback survey (J25), the content language of multi-language countries (J26).
    /// </summary>
    public class MyAccountTests
    {
        /// <summary>
        /// Lazy, so only the first phone row signs in; every other row awaits the same task and
        /// gets the same service from that default account.
        /// </summary>
        private static readonly Lazy<Task<IPhoneNumberService>> DutchPhoneNumbers = new Lazy<Task<IPhoneNumberService>>(async () =>
            (await AppDriver.SignedInAsync(AppDriver.NewAccount())).Host.IoC.Resolve<IPhoneNumberService>());

        private static async Task<AppDriver> MyAccountAsync((string Email, string Password) account)
        {
            var app = await AppDriver.SignedInAsync(account);
            await app.Do("tab 3");
            // Opens the first item of the first group on the menu tab.
            await app.Do("do ItemSelected Items 0.Items.0");
            await app.Screen<MyAccountViewModel>();
            return app;
        }

        [Fact]
        public async Task EditedProfileIsSavedOnTheServerAndShown()
        {
            var account = AppDriver.NewAccount();
            var app = await MyAccountAsync(account);
            await app.Do("do ItemSelectedCommand Items 0");
            var profile = await app.Screen<ProfileInformationViewModel>();
            await AppDriver.Until(() => profile.Location == "Netherlands", app.Output);
            await app.Do("do EditCommand");
            var edit = await app.Screen<EditProfileViewModel>();
            // Save stays unavailable until something has been edited.
            Assert.False(edit.SaveCommand.CanExecute(null));

            await app.Do("set Name Anna Maria Jansen");
            await app.Do("set PhoneNumber 12ab");
            // An invalid phone number blocks the whole save, so the stored name doesn't change.
            await app.Do("do SaveCommand");
            Assert.Equal("This is not a valid phone number.", edit.PhoneNumberErrorMessage);
            Assert.Equal("Anna Jansen", AppDriver.Store.FindUser(account.Email).Name);

            await app.Do("set PhoneNumber 06 12345678");
            // Left unawaited until the picker has been answered. The chosen country sets the
            // dialing prefix shown on the edit screen.
            var picking = app.Do("do PickCountryCommand");
            await app.Screen<CountryPickerViewModel>();
            await app.Do("set SearchText belg");
            await app.Do("do ItemSelectedCommand Items 0");
            await picking;
            Assert.Equal("+32", edit.PhoneNumberInitValue);
            await app.Do("do SaveCommand");

            await app.Screen<ProfileInformationViewModel>();
            await AppDriver.Until(() => profile.Location == "Belgium", app.Output);
            Assert.Equal(("Anna Maria Jansen", "06 12345678"), (profile.Name, profile.PhoneNumber));
            var user = AppDriver.Store.FindUser(account.Email);
            // The store now holds the new name, phone number and country code.
            Assert.Equal(("Anna Maria Jansen", "06 12345678", "BE"), (user.Name, user.PhoneNumber, user.Country));
            await app.Do("back");
            Assert.Equal("Anna Maria Jansen", (await app.Screen<MyAccountViewModel>()).Name);
        }

        [Fact]
        public async Task ChangePasswordChecksTheRulesAndTheCurrentPassword()
        {
            var account = AppDriver.NewAccount();
            var app = await MyAccountAsync(account);
            await app.Do("do ItemSelectedCommand Items 1");
            var screen = await app.Screen<ChangePasswordViewModel>();
            await app.Do("set CurrentPassword Wrong1234!");
            await app.Do("set NewPassword short");
            await app.Do("set PasswordConfirmation short");
            await app.Do("do SaveCommand");
            // Length is checked first, then the confirmation, and only when both pass is the
            // current password tried against the server.
            Assert.Equal("Use 8 to 64 characters.", screen.PasswordErrorMessage);
            await app.Do("set NewPassword Daffodil77!");
            await app.Do("do SaveCommand");
            Assert.Equal("The passwords do not match.", screen.PasswordConfirmationErrorMessage);

            await app.Do("set PasswordConfirmation Daffodil77!");
            // Queues the answer for the dialog this save brings up.
            app.Answer("1");
            await app.Do("do SaveCommand");
            Assert.Equal("The current password is wrong.", screen.CurrentPasswordErrorMessage);

            await app.Do("set CurrentPassword " + account.Password);
            app.Answer("1");
            await app.Do("do SaveCommand");
            await app.Screen<MyAccountViewModel>();
            Assert.Contains("[dialog] Password changed", app.Output);
            var authentication = app.Host.IoC.Resolve<IAuthenticationService>();
            // After the change the old password no longer authenticates, and the new one returns
            // an access token.
            await Assert.ThrowsAnyAsync<Exception>(() => authentication.AuthenticateAsync(account.Email, account.Password));
            Assert.NotNull((await authentication.AuthenticateAsync(account.Email, "Daffodil77!")).AccessToken);
        }

        [Theory]
        [InlineData("NL", "in the Netherlands.", "users in the Netherlands.")]
        [InlineData("US", "in the United States and Canada.", "users in the United States and Canada.")]
        [InlineData("FI", "in Europe.", "users in Europe.")]
        public async Task TermsAndPrivacyPolicyAreTheCountrys(string country, string terms, string privacy)
        {
            var app = await MyAccountAsync(AppDriver.NewAccount(country: country));
            // Two answers, one for each of the two dialogs the items open.
            app.Answer("1", "1");
            await app.Do("do ItemSelectedCommand Items 2");
            await app.Do("do ItemSelectedCommand Items 3");

            // Carriage returns are removed so the dialog's line break matches whatever line ending
            // the output uses.
            Assert.Contains("[dialog] Terms of use\n  These terms apply to your use of the Lucy app " + terms, app.Output.Replace("\r", ""));
            Assert.Contains("[dialog] Privacy policy\n  This privacy policy applies to " + privacy, app.Output.Replace("\r", ""));
        }

        /// <summary>The confirmations read the dialog's button: 1 (primary) goes on, 0 (close) keeps the user where they are.</summary>
        [Theory]
        [InlineData("0", false)]
        [InlineData("1", true)]
        public async Task SignOutAsksFirstAndReturnsToWelcome(string answer, bool signedOut)
        {
            var app = await MyAccountAsync(AppDriver.NewAccount());
            app.Answer(answer);
            await app.Do("do ItemSelectedCommand Items 4");

            Assert.Contains("[dialog] Sign out?", app.Output);
            // Checked again after a restart from the same folder: after signing out the app starts
            // on Welcome, and a user who stayed signed in goes straight to Home.
            await AppDriver.Until(() => signedOut ? app.Top is WelcomeViewModel : app.Top is MyAccountViewModel, app.Output);
            var restarted = await AppDriver.StartAsync(app.DataFolder);
            await AppDriver.Until(() => signedOut ? restarted.Top is WelcomeViewModel : restarted.Top is HomeViewModel, restarted.Output);
        }

        [Theory]
        [InlineData("0", false)]
        [InlineData("1", true)]
        public async Task DeletedAccountIsForgottenByTheServer(string answer, bool deleted)
        {
            var account = AppDriver.NewAccount();
            var app = await MyAccountAsync(account);
            await app.Do("do ItemSelectedCommand Items 5");
            await app.Screen<DeleteAccountViewModel>();
            app.Answer(answer);
            await app.Do("do DeleteAccountCommand");

            Assert.Contains($"[dialog] Delete the account {account.Email}?", app.Output);
            await AppDriver.Until(() => deleted ? app.Top is WelcomeViewModel : app.Top is DeleteAccountViewModel, app.Output);
            // A deleted account can't be found in the store anymore; a kept one still can.
            Assert.Equal(deleted, AppDriver.Store.FindUser(account.Email) == null);
        }

        /// <summary>Where the country has several languages, the picker asks which (by name, sorted) or is closed.</summary>
        [Theory]
        [InlineData("NL", 6, 0, null, "https://lucy.example/nl/caregiver-advice")]
        [InlineData("FI", 3, 0, null, "https://lucy.example/caregiver-advice")]
        [InlineData("CH", 6, 0, "1", "https://lucy.example/ch-de/caregiver-advice")]
        [InlineData("CA", 6, 1, "1", "https://lucy.example/ca-fr/community")]
        [InlineData("BE", 6, 3, "back", null)]
        public async Task CareAdviceOpensTheCountrysArticle(string country, int articles, int item, string language, string page)
        {
            // In each row, a null language means no picker shows, and back closes the picker
            // without opening a page.
            var app = await AppDriver.SignedInAsync(AppDriver.NewAccount(country: country));
            var home = await app.Screen<HomeViewModel>();
            await AppDriver.Until(() => home.HasCategories, app.Output);
            await app.Do("do CategorySelectedCommand Categories 2");
            var screen = await app.Screen<CareAdviceViewModel>();
            Assert.Equal(articles, screen.Items.Count);

            // Awaited only after the picker, if one shows, has been answered.
            var tapped = app.Do($"do ItemSelectedCommand Items {item}");
            if (language != null)
            {
                await app.Screen<LanguagePickerViewModel>();
                // The answer is the language's index in the picker's sorted list.
                await app.Do(language == "back" ? "back" : $"do ItemSelectedCommand Items {language}");
            }

            await tapped;
            // Takes the last browser line of the output. With no page expected, there must be none
            // at all.
            Assert.Equal(page == null ? null : "[browser] " + page, app.Output.Split('\n').Select(l => l.Trim()).LastOrDefault(l => l.StartsWith("[browser]")));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task OnlyASentSurveyThanksAndDismissesItsCard(bool sent)
        {
            var account = AppDriver.NewAccount();
            var first = await AppDriver.SignedInAsync(account);
            // The dismiss date is set 40 days back before the restart, so Home shows the survey
            // card.
            first.Host.IoC.Resolve<ILocalSettings>().SurveyIntroCardDismissDate = DateTime.Now.AddDays(-40);
            var app = await AppDriver.StartAsync(first.DataFolder);
            var home = await app.Screen<HomeViewModel>();
            await AppDriver.Until(() => home.IntroCards.Any(c => c.Type == IntroCardType.Survey), app.Output);
            var tapped = app.Do($"do IntroCardSelected IntroCards {home.IntroCards.ToList().FindIndex(c => c.Type == IntroCardType.Survey)}");
            var survey = await app.Screen<SurveyViewModel>();
            var thanked = false;
            // Records whether the thank-you message was shown at any point, even if it is hidden
            // again later.
            survey.PropertyChanged += (s, e) => thanked |= survey.DisplayThankYouMessage;

            await app.Do("set Rating 6");
            // A rating of 6 leaves send unavailable.
            Assert.False(survey.SendCommand.CanExecute(null));
            await app.Do("set Rating 4");
            // The server refuses a comment over 1024 characters.
            await app.Do("set Comment " + (sent ? "Very helpful" : new string('x', 1025)));
            await app.Do("do SendCommand");
            await tapped;

            var userId = AppDriver.Store.FindUser(account.Email).Id;
            // Only a sent survey reaches the outbox, thanks the user, returns to Home and counts
            // as one dismissal of its card. A refused survey shows a toast and stays on its
            // screen.
            Assert.Equal(sent, AppDriver.Store.Outbox.Any(m => m.Kind == "Survey" && m.UserId == userId && m.Text.Contains("Rating: 4 of 5")));
            Assert.Equal(sent, thanked);
            Assert.Equal(!sent, app.Output.Contains("[toast]"));
            await AppDriver.Until(() => sent ? app.Top is HomeViewModel : app.Top is SurveyViewModel, app.Output);
            await AppDriver.Until(() => sent != home.IntroCards.Any(c => c.Type == IntroCardType.Survey), app.Output);
            Assert.Equal(sent ? 1 : 0, app.Host.IoC.Resolve<ILocalSettings>().SurveyIntroCardDismissCount);
        }

        /// <summary>The rule of the profile's phone field, for a user in the Netherlands.</summary>
        [Theory]
        [InlineData("+31 6 12345678", "+31 6 12345678")]
        [InlineData("0612345678", "+31 6 12345678")]
        [InlineData("+41 79 123 45 67", "+41 79 123 45 67")]
        [InlineData("06 1234", null)]
        [InlineData("12ab", null)]
        [InlineData("", null)]
        public async Task PhoneNumbersAreValidMobileNumbersFormattedInternationally(string number, string formatted)
        {
            // Numbers are read as Dutch: a leading 0 becomes +31 and a number with its own prefix
            // keeps it. Invalid input, including empty, gives null from Format.
            var phoneNumbers = await DutchPhoneNumbers.Value;

            Assert.Equal(formatted != null, phoneNumbers.IsValid(number));
            Assert.Equal(formatted, phoneNumbers.Format(number));
        }
    }
}
