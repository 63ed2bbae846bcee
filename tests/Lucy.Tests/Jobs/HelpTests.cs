/*
 * Tests for the help centre, troubleshooting, the pharmacy locator and onboarding, driven through
 * AppDriver's text commands. Helpers open the help screen for an account in a given country, run a
 * command and wait for a new screen of an expected type, or choose a picker item and wait for the
 * filter screen to update. Outside actions such as the browser, dialer, map and dialogs are
 * checked as tagged lines in app.Output, and sent e-mails and uploaded logs through the store.
 * Tests that lower a shared communication limit restore it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Lucy.Core.CI.ViewModels.Help;
using Lucy.Core.Common.Services.Storage;
using Lucy.Core.Common.ViewModels;
using Lucy.Core.Common.ViewModels.Help;
using Lucy.Core.ViewModels;
using Lucy.Core.ViewModels.Help;
using Lucy.Core.ViewModels.Help.PharmacyLocator;
using Lucy.Core.ViewModels.Help.QandA;
using Lucy.Core.ViewModels.Help.Troubleshoot;
using Lucy.Core.ViewModels.Onboarding;
using Lucy.Core.ViewModels.QuickGuide;
using Xunit;
using CommunicationType = LucyApi.CommunicationType;

namespace Lucy.Tests.Jobs
{
    /// <summary>
    /// The help centre (J22), troubleshooting (J23), the pharmacy locator (J24), onboarding (J1).
    /// </summary>
    public class HelpTests
    {
        /// <summary>
        /// The country defaults to NL because support items and e-mail texts depend on it.
        /// </summary>
        private static async Task<(AppDriver App, HelpViewModel Help)> OpenHelpAsync(string country = "NL")
        {
            var app = await AppDriver.SignedInAsync(AppDriver.NewAccount(country: country));
            await app.Do("do HelpCommand");
            return (app, await app.Screen<HelpViewModel>());
        }

        /// <summary>
        /// Waits for a screen of type T that is also a different instance from the previous top, so
        /// opening one troubleshooting level from another does not match the current screen at
        /// once.
        /// </summary>
        private static async Task<T> Open<T>(AppDriver app, string command) where T : class, MvvmCross.ViewModels.IMvxViewModel
        {
            var top = app.Top;
            await app.Do("do " + command);
            await AppDriver.Until(() => app.Top is T && app.Top != top, app.Output);
            return (T)app.Top;
        }

        /// <summary>
        /// The command is discarded because it completes only after the picker closes; the wait
        /// ends once the filter is back on top and its button shows the expected result count.
        /// </summary>
        private static async Task Pick(AppDriver app, PharmacyFilterViewModel filter, string command, int index, string button)
        {
            _ = app.Do("do " + command);
            await app.Screen<PickerViewModel>();
            await app.Do($"do ItemSelectedCommand Items {index}");
            await AppDriver.Until(() => app.Top == filter && filter.ButtonText == button, app.Output);
        }

        [Fact]
        public async Task HelpCentreOpensEachOfItsScreens()
        {
            var (app, help) = await OpenHelpAsync();
            // Section indices used below: 0 for using the app, 1 for the change indicator, 2 for
            // support, 3 for about.
            Assert.Equal(new[] { "Using the app", "Change indicator", "Support", "About" }, help.Sections.Select(s => s.Title));

            // Each pair is an item path under Sections and the screen type it must open; after
            // each, back returns to the help screen.
            foreach (var (item, screen) in new[] { ("0.Items.1", typeof(HowToUseViewModel)), ("0.Items.2", typeof(TroubleshootViewModel)), ("1.Items.1", typeof(SetupChangeIndicatorViewModel)), ("1.Items.2", typeof(InstructionsViewModel)), ("3.Items.0", typeof(AboutViewModel)) })
            {
                await app.Do($"do SelectItemCommand Sections {item}");
                await AppDriver.Until(() => screen.IsInstanceOfType(app.Top), app.Output);
                await app.Do("back");
                await app.Screen<HelpViewModel>();
            }

            var answers = await Open<QuestionsAnswersViewModel>(app, "SelectItemCommand Sections 0.Items.0");
            // Counts distinct titles and skips empty ones, so repeated or blank rows in the list
            // do not change the expected 25.
            Assert.Equal(25, answers.Items.Select(i => i.Title).Distinct().Count(t => !string.IsNullOrEmpty(t)));
            await app.Do("back");
            await app.Do("do SelectItemCommand Sections 1.Items.0");
            Assert.Contains("[browser] https://lucy.example/nl/learn-more", app.Output);
        }

        /// <summary>A country without its own support texts keeps one item in Support and About: first and last at once.</summary>
        [Theory]
        [InlineData("NL", "email_item,call_item|about_app_item,survey_item", "EmailSupportViewModel")]
        [InlineData("LU", "email_item|about_app_item", "[browser] mailto:support@lucy.example")]
        public async Task HelpItemsAreFirstAndLastInTheirSectionAndEmailFitsTheCountry(string country, string items, string email)
        {
            var (app, help) = await OpenHelpAsync(country);
            // Skip(2) compares only the Support and About sections; ids are joined with "," and
            // sections with "|".
            Assert.Equal(items, string.Join("|", help.Sections.Skip(2).Select(s => string.Join(",", s.Items.Select(i => i.Id)))));
            foreach (var section in help.Sections)
            {
                // Each item must report first exactly at index 0 and last exactly at the final
                // index; in a one-item section both hold.
                Assert.Equal(section.Items.Select((_, i) => (i == 0, i == section.Items.Count - 1)), section.Items.Select(i => (i.IsFirstInSection, i.IsLastInSection)));
            }

            await app.Do("do SelectItemCommand Sections 2.Items.0");
            // For NL the support item opens the e-mail form, found by type name; for LU it opens a
            // mail link in the browser, found in the output.
            await AppDriver.Until(() => app.Top.GetType().Name == email || app.Output.Contains(email), app.Output);
        }

        [Fact]
        public async Task SupportEmailIsSentOnceTitleAndCommentAreGiven()
        {
            var (app, _) = await OpenHelpAsync();
            var form = await Open<EmailSupportViewModel>(app, "SelectItemCommand Sections 2.Items.0");
            await app.Do("set Title Transmitter question");
            // With only a title the send command stays disabled.
            Assert.False(form.SendEmailCommand.CanExecute(null));

            await app.Do("set Comment It blinks red twice.");
            app.Answer("1");
            await app.Do("do SendEmailCommand");

            await app.Screen<HelpViewModel>();
            Assert.Contains("[dialog] Message sent", app.Output);
            var mail = AppDriver.Store.Outbox.Last(m => m.Kind == "SupportEmail");
            // The subject is prefixed, the body names the NL support contact and ends with the
            // comment text.
            Assert.Equal(("Support request: Transmitter question", true, true), (mail.Subject, mail.Text.Contains("support contact 'NL'"), mail.Text.EndsWith("It blinks red twice.")));
        }

        [Theory]
        [InlineData(CommunicationType.Email, "SupportEmail", "do SelectItemCommand Sections 2.Items.0", "set Title Question", "set Comment Help", "do SendEmailCommand")]
        [InlineData(CommunicationType.DeviceInstrucionsEmail, "Instructions", "do SelectItemCommand Sections 1.Items.2", "do SendToEmailCommand")]
        public async Task EmailsPastTheLimitAreNotSent(CommunicationType type, string kind, params string[] lines)
        {
            var (app, _) = await OpenHelpAsync();
            // The count before the attempt is kept; the limit is set to 0 and restored in finally
            // so other tests sharing the store keep the real limit.
            var sent = AppDriver.Store.Outbox.Count(m => m.Kind == kind);
            var limit = AppDriver.Store.CommunicationLimits[type];
            AppDriver.Store.CommunicationLimits[type] = 0;
            try
            {
                app.Answer("1");
                foreach (var line in lines)
                {
                    await app.Do(line);
                }
            }
            finally
            {
                AppDriver.Store.CommunicationLimits[type] = limit;
            }

            Assert.Contains("[dialog] E-mail limit reached", app.Output);
            // The outbox count for that kind is unchanged.
            Assert.Equal(sent, AppDriver.Store.Outbox.Count(m => m.Kind == kind));
        }

        [Fact]
        public async Task CallSupportDialsAndAboutSendsTheRecentLogs()
        {
            var (app, _) = await OpenHelpAsync();
            await app.Do("do SelectItemCommand Sections 2.Items.1");
            Assert.Contains("[dialer] +31 20 123 4567", app.Output);

            var about = await Open<AboutViewModel>(app, "SelectItemCommand Sections 3.Items.0");
            Assert.Equal("v1.0.0", about.AppVersion);
            // The log folder may not exist yet; a Guid-named file with its own path in its content
            // lets the upload assertion match this file only, and finally deletes it.
            Directory.CreateDirectory(LogHelper.LogFileDirectory);
            var log = Path.Combine(LogHelper.LogFileDirectory, $"log-{Guid.NewGuid():N}.txt");
            File.WriteAllText(log, "the latest log: " + log);
            try
            {
                app.Answer("1");
                await app.Do("do SendLogsCommand");
            }
            finally
            {
                File.Delete(log);
            }

            Assert.Contains("[dialog] Logs sent", app.Output);
            // Uploaded content is decoded as UTF-8 and compared with the text written above.
            Assert.Contains(AppDriver.Store.UploadedLogs, l => Encoding.UTF8.GetString(l.Content) == "the latest log: " + log);
        }

        [Fact]
        public async Task InstructionsAreDownloadedAndSentToTheUser()
        {
            var (app, _) = await OpenHelpAsync();
            await Open<InstructionsViewModel>(app, "SelectItemCommand Sections 1.Items.2");
            await app.Do("do DownloadCommand");
            Assert.Contains("[browser] https://lucy.example/nl/instructions-for-use.pdf", app.Output);

            app.Answer("1");
            await app.Do("do SendToEmailCommand");
            Assert.Contains("[dialog] E-mail sent", app.Output);
            Assert.Contains("https://lucy.example/nl/instructions-for-use.pdf", AppDriver.Store.Outbox.Last(m => m.Kind == "Instructions").Text);
        }

        [Fact]
        public async Task SetupVideosPlayTheirAddresses()
        {
            var (app, _) = await OpenHelpAsync();
            var setup = await Open<SetupChangeIndicatorViewModel>(app, "SelectItemCommand Sections 1.Items.1");
            // Video file names in the order of the setup items; item i must play files[i] with
            // ".mp4", as formatted by VideoUrls.FormatUrl.
            var files = new[] { "full_instruction_en", "gateway", "assemble_change_indicator", "attach_slip", "using_change_indicator", "remove_and_clean", "replace_strip", "insert_battery" };
            for (var i = 0; i < files.Length; i++)
            {
                var video = await Open<HelpVideoViewModel>(app, $"ItemSelectedCommand Items {i}");
                Assert.Equal((setup.Items[i].Title, VideoUrls.FormatUrl(files[i] + ".mp4")), (video.Title, video.VideoUrl));
                await app.Do("back");
                await app.Screen<SetupChangeIndicatorViewModel>();
            }
        }

        [Fact]
        public async Task TroubleshootingGoesDeeperAndBack()
        {
            var (app, _) = await OpenHelpAsync();
            var root = await Open<TroubleshootViewModel>(app, "SelectItemCommand Sections 0.Items.2");
            // The root has 8 entries; entry 0 has 4 children and its entry 1 is a leaf with a
            // description instead of items.
            Assert.Equal(("What is the problem?", 8), (root.Title, root.Items.Count));
            var errors = await Open<TroubleshootViewModel>(app, "ItemSelectedCommand Items 0");
            Assert.Equal(("Connection errors", 4), (errors.Title, errors.Items.Count));
            var leaf = await Open<TroubleshootViewModel>(app, "ItemSelectedCommand Items 1");
            Assert.Equal(("The change indicator has no connection", false), (leaf.Title, leaf.HasItems));
            Assert.StartsWith("Check that the battery", leaf.Description);

            // Each back returns to the same earlier instance, not a rebuilt one.
            await app.Do("back");
            Assert.Same(errors, app.Top);
            await app.Do("back");
            Assert.Same(root, app.Top);
            var skin = await Open<TroubleshootViewModel>(app, "ItemSelectedCommand Items 4");
            // Entry 4 has exactly one child, which is both first and last in its section.
            Assert.True(skin.Items.Single().IsFirstInSection && skin.Items.Single().IsLastInSection);
        }

        [Fact]
        public async Task PharmaciesAreFilteredByCountryStateAndCityAndShowTheirDetails()
        {
            var app = await AppDriver.SignedInAsync(AppDriver.NewAccount());
            await app.Do("tab 3");
            var locator = await Open<PharmacyLocatorViewModel>(app, "ItemSelected Items 2.Items.2");
            await AppDriver.Until(() => locator.CanSetFilters, app.Output);
            // Before filtering, the locator lists every pharmacy from the reference data in the
            // same order.
            Assert.Equal(AppDriver.Store.ReferenceData.Pharmacies.Select(p => p.Name), locator.Items.Select(i => i.Name));

            _ = app.Do("do SetFiltersCommand");
            var filter = await app.Screen<PharmacyFilterViewModel>();
            // With no country chosen, neither results nor the city picker are available.
            Assert.False(filter.ShowResultsCommand.CanExecute(null) || filter.PickCityCommand.CanExecute(null));
            // Country 2 narrows to 3 pharmacies and shows state selection while the city stays
            // locked; state 1 narrows to 2 and city 2 to 1.
            await Pick(app, filter, "PickCountryCommand", 2, "Show results (3)");
            Assert.Equal((true, false), (filter.IsStateSelectionVisible, filter.CanSelectCity));
            await Pick(app, filter, "PickStateCommand", 1, "Show results (2)");
            await Pick(app, filter, "PickCityCommand", 2, "Show results (1)");
            await app.Do("do ShowResultsCommand");

            await app.Screen<PharmacyLocatorViewModel>();
            Assert.Equal(("Sunset Drugs", "Pharmacies found: 1 (Los Angeles)", "Filters (3)"), (locator.Items.Single().Name, locator.ResultsText, locator.FiltersText));
            await Open<PharmacyDetailsViewModel>(app, "ItemSelectedCommand Items 0");
            await app.Do("do CallCommand");
            await app.Do("do GoToWebsiteCommand");
            await app.Do("do ShowMapCommand");
            // Carriage returns are removed so the multi-line expectation matches whatever line
            // endings the output uses.
            Assert.Contains("[dialer] +1 213 555 0404\n[browser] https://sunset-drugs.example/\n[map] Sunset Drugs: 2500 Sunset Boulevard, 90026 Los Angeles, California, United States", app.Output.Replace("\r", ""));

            await app.Do("back");
            _ = app.Do("do SetFiltersCommand");
            filter = await app.Screen<PharmacyFilterViewModel>();
            // Clear resets the button text and disables showing results; going back restores all 6
            // pharmacies and unfiltered texts.
            await app.Do("do ClearCommand");
            Assert.Equal(("Show results", false), (filter.ButtonText, filter.ShowResultsCommand.CanExecute(null)));
            await app.Do("do BackCommand");
            await app.Screen<PharmacyLocatorViewModel>();
            Assert.Equal((6, "Pharmacies found: 6", "Filters"), (locator.Items.Count, locator.ResultsText, locator.FiltersText));
        }

        [Fact]
        public async Task OnboardingShowsOnTheFirstStartOnly()
        {
            // A start with no existing data folder shows onboarding, which cannot be closed early
            // and has 4 distinct step titles.
            var app = await AppDriver.StartAsync();
            var pager = await app.Screen<OnboardingRootViewModel>();
            Assert.False(pager.CanClose);
            Assert.Equal(4, pager.PresentedViewModels.Cast<OnboardingStepViewModel>().Select(s => s.Localization.Title).Distinct().Count());

            await app.Do("do DoneCommand");
            await app.Screen<WelcomeViewModel>();
            Assert.True(app.Host.IoC.Resolve<ILocalSettings>().OnboardingDone);
            // A restart with the same data folder goes straight to the welcome screen, since the
            // OnboardingDone setting is kept there.
            await (await AppDriver.StartAsync(app.DataFolder)).Screen<WelcomeViewModel>();
        }

        [Fact]
        public async Task HowToUseShowsTheOnboardingAndTheQuickGuideAgain()
        {
            var (app, _) = await OpenHelpAsync();
            var howTo = await Open<HowToUseViewModel>(app, "SelectItemCommand Sections 0.Items.1");
            var pager = await Open<OnboardingRootViewModel>(app, "ItemSelectedCommand Items 0");
            // Opened from help, onboarding can be closed, and DoneCommand returns to the how-to
            // screen instead of the welcome screen.
            Assert.True(pager.CanClose);
            await app.Do("do DoneCommand");
            Assert.Same(howTo, app.Top);

            var guide = await Open<QuickGuideViewModel>(app, "ItemSelectedCommand Items 1");
            await app.Do("do NextStepCommand");
            // Opened from help, the quick guide is not treated as a new account, and one
            // NextStepCommand moves it to step 1.
            Assert.Equal((false, 1), (guide.IsNewAccount, guide.QuickGuideStep));
            await app.Do("do CloseGuideCommand");
            Assert.Same(howTo, app.Top);
        }
    }
}
