/*
 * Tests Home, its intro cards and how the app reacts to foreground, connectivity and the
 * Home/History tabs. Most tests seed the shared store or the local settings, then start the app
 * again from its data folder. RestartAsync is that common step: the new start signs in from stored
 * data and waits until Home has its categories. ConnectTransmitterAsync gives every call its own
 * transmitter code, and Printed captures the console to read what opening the browser wrote.
 * WithEveryCardAsync prepares a user with seven intro cards, which the card tests tap or dismiss.
 * One theory calls each card's ShouldPresent rule directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Lucy.Core.CI.Services.LucyApi;
using Lucy.Core.CI.ViewModels;
using Lucy.Core.CI.ViewModels.Insights;
using Lucy.Core.CI.ViewModels.Transmitter;
using Lucy.Core.CI.ViewModels.UntrackedChanges;
using Lucy.Core.Common.Messages;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Models.Family;
using Lucy.Core.Common.Models.LovedOne;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.Storage;
using Lucy.Core.Common.ViewModels;
using Lucy.Core.Services.LucyApi;
using Lucy.Core.ViewModels.CareAdvice;
using Lucy.Core.ViewModels.Family;
using Lucy.Core.ViewModels.Help.Troubleshoot;
using Lucy.Core.ViewModels.Home;
using Lucy.Core.ViewModels.Home.IntroCards;
using Lucy.Core.ViewModels.LovedOne;
using Lucy.Core.ViewModels.Notebook;
using Lucy.Core.ViewModels.Survey;
using Lucy.Core.ViewModels.ToDo;
using MvvmCross.Plugin.Messenger;
using Xamarin.Essentials;
using Xunit;
using TransmitterStatus = LucyApi.TransmitterStatus;

namespace Lucy.Tests.Jobs
{
    /// <summary>
    /// Home (J8), its intro cards (J9), learn more (J27), and the app's state: foreground (N7), connectivity (N8), the Home/History hand-off (N10).
    /// </summary>
    public class HomeTests
    {
        /// <summary>
        /// Shared by all tests in the process. Interlocked.Increment keeps the counter in step when
        /// tests run at the same time.
        /// </summary>
        private static int _transmitters;

        /// <summary>The next start of a signed-in user's app (it signs in by itself), on Home after its first load.</summary>
        private static async Task<(AppDriver App, HomeViewModel Home)> RestartAsync(AppDriver app)
        {
            app = await AppDriver.StartAsync(app.DataFolder);
            var home = await app.Screen<HomeViewModel>();
            // HasCategories marks the end of Home's first load, which later checks on subtitles
            // and cards rely on.
            await AppDriver.Until(() => home.HasCategories, app.Output);
            return (app, home);
        }

        /// <summary>Connects a new transmitter to the user's family, as the transmitter setup does.</summary>
        private static async Task<string> ConnectTransmitterAsync(AppDriver app)
        {
            // A fixed prefix, the process id modulo 1000 in three digits and a four-digit counter.
            // This keeps codes apart between parallel test processes and between calls within one
            // process.
            var code = "55551" + (Environment.ProcessId % 1000).ToString("D3") + Interlocked.Increment(ref _transmitters).ToString("D4");
            Assert.True((await app.Host.IoC.Resolve<ITransmitterService>().ConnectTransmitterAsync(code)).IsSuccessful);
            return code;
        }

        /// <summary>What opening another app (the browser) printed.</summary>
        private static async Task<string> Printed(Func<Task> action)
        {
            var printed = new StringWriter();
            var console = Console.Out;
            // Console.Out is swapped for a StringWriter and put back in finally, so the console is
            // restored even when the action throws.
            Console.SetOut(printed);
            try
            {
                await action();
            }
            finally
            {
                Console.SetOut(console);
            }

            // Trimmed so the whole printed line can be compared exactly.
            return printed.ToString().Trim();
        }

        private static Task Tap(AppDriver app, HomeViewModel home, IntroCardType type)
        {
            // Looks up the card by type at the moment of the tap, since dismissed or used cards
            // leave the list and shift the indices. FindIndex gives -1 when the card is missing.
            return app.Do($"do IntroCardSelected IntroCards {home.IntroCards.ToList().FindIndex(c => c.Type == type)}");
        }

        [Fact]
        public async Task HomeShowsTheLovedOneAndCategoriesAndWhereEachLeads()
        {
            var first = await AppDriver.SignedInAsync(AppDriver.NewAccount());
            // The loved one is created through the service before the restart, so Home's first
            // load shows it.
            await first.Host.IoC.Resolve<ILovedOneService>().CreateOrUpdateLovedOneAsync(new LovedOneModel { Name = "Rose" });
            var (app, home) = await RestartAsync(first);
            // A new account has no family members, so the second category reads Members: 0.
            await AppDriver.Until(() => home.Categories[1].Subtitle == "Members: 0", app.Output);
            Assert.Equal(("Caring for", "Rose"), (home.LovedOneSection.Title, home.LovedOneSection.Name));

            // Each pair is a command on Home and the screen it must open. Going back returns to
            // Home before the next pair.
            foreach (var (command, screen) in new[] { ("LovedOneSection.SelectedCommand", typeof(LovedOneViewModel)), ("CategorySelectedCommand Categories 0", typeof(ToDoViewModel)), ("CategorySelectedCommand Categories 1", typeof(FamilyMembersViewModel)), ("CategorySelectedCommand Categories 2", typeof(CareAdviceViewModel)) })
            {
                await app.Do("do " + command);
                await AppDriver.Until(() => screen.IsInstanceOfType(app.Top), app.Output);
                await app.Do("back");
                await app.Screen<HomeViewModel>();
            }
        }

        /// <summary>
        /// Each row holds the reported reading, the battery flag, Home's status text, the dialog
        /// title, the dialog answer and the screen that answer leads to. A flat battery on a dry
        /// reading shows as battery low.
        /// </summary>
        [Theory]
        [InlineData(TransmitterStatus.Wet, false, "Wet", "Wet", "0", typeof(HomeViewModel))]
        [InlineData(TransmitterStatus.NoData, false, "No data", "No data", "1", typeof(TroubleshootViewModel))]
        [InlineData(TransmitterStatus.Dry, true, "Dry", "Battery low", "1", typeof(InsertBatteryViewModel))]
        public async Task HomeShowsTheReportedStatusAndItsInfoDialog(TransmitterStatus reading, bool batteryFlat, string text, string dialog, string answer, Type next)
        {
            var first = await AppDriver.SignedInAsync(AppDriver.NewAccount());
            // The reading is reported before the restart, so Home shows it on its first load.
            AppDriver.Store.ReportTransmitterReading(await ConnectTransmitterAsync(first), reading, batteryFlat);
            var (app, home) = await RestartAsync(first);
            await AppDriver.Until(() => home.ChangeIndicatorSection.CurrentDiaperStatusText == text, app.Output);

            app.Answer(answer);
            await app.Do("do ChangeIndicatorSection.OnSelectedCommand");

            // The dialog shows its title followed by the raw status in brackets.
            Assert.Contains($"[dialog] {dialog} ({reading})", app.Output);
            await AppDriver.Until(() => next.IsInstanceOfType(app.Top), app.Output);
        }

        /// <summary>
        /// Home for a user with a care team, a to-do for today, an untracked change today, a change last month,
        /// 40 days of use, and yesterday's untracked-changes card dismissed.
        /// </summary>
        private static async Task<(AppDriver App, HomeViewModel Home)> WithEveryCardAsync()
        {
            var first = await AppDriver.SignedInAsync(AppDriver.NewAccount());
            var code = await ConnectTransmitterAsync(first);
            await first.Host.IoC.Resolve<IToDoService>().AddToDoAsync(new ToDo(new ToDoModel { Title = "Buy gloves", Date = DateTime.Today }));
            await first.Host.IoC.Resolve<IInvitationService>().SendInvitationCodeAsync("bob@example.com", "en", InvitationType.Email);
            AppDriver.Store.RecordIndicatorChange(code, DateTime.UtcNow);
            // Twenty days before the first of this month always lies in the previous month, which
            // gives the monthly report card data.
            AppDriver.Store.RecordIndicatorChange(code, new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddDays(-20));
            var settings = first.Host.IoC.Resolve<ILocalSettings>();
            // Dismissed 40 days ago, the news and survey cards are past their back-off. The
            // untracked-changes card was dismissed yesterday.
            settings.NewsIntroCardDismissDate = settings.SurveyIntroCardDismissDate = DateTime.Now.AddDays(-40);
            settings.UntrackedChangesIntroCardDismissDate = DateTime.Now.AddDays(-1);

            var (app, home) = await RestartAsync(first);
            // The test moves on only once all seven cards are there.
            await AppDriver.Until(() => home.IntroCards.Count == 7, app.Output);
            return (app, home);
        }

        [Fact]
        public async Task EachIntroCardLeadsToItsJob()
        {
            var (app, home) = await WithEveryCardAsync();

            foreach (var (type, screen) in new[] { (IntroCardType.CareTeam, typeof(FamilyMembersViewModel)), (IntroCardType.ToDo, typeof(ToDoViewModel)), (IntroCardType.UntrackedChanges, typeof(UntrackedChangesViewModel)), (IntroCardType.Survey, typeof(SurveyViewModel)) })
            {
                // The tap's task is awaited only after going back, once the screen it opened has
                // been closed.
                var tapped = Tap(app, home, type);
                await AppDriver.Until(() => screen.IsInstanceOfType(app.Top), app.Output);
                await app.Do("back");
                await tapped;
                await app.Screen<HomeViewModel>();
            }

            // Webshop and news open the browser instead of a screen, so the test compares what
            // Printed captured.
            Assert.Equal("[browser] https://lucy.example/nl/webshop", await Printed(() => Tap(app, home, IntroCardType.Webshop)));
            Assert.Equal("[browser] https://lucy.example/nl/news", await Printed(() => Tap(app, home, IntroCardType.News)));

            // The monthly report card asks for confirmation. Answer 1 mails the report to the
            // signed-in user's address and removes the card.
            app.Answer("1");
            await Tap(app, home, IntroCardType.MonthlyReport);
            var email = app.Host.IoC.Resolve<ISecurityManager>().User.Profile.Email;
            Assert.Contains(AppDriver.Store.Outbox, m => m.Kind == "MonthlyReport" && m.Recipient == email);
            Assert.DoesNotContain(home.IntroCards, c => c.Type == IntroCardType.MonthlyReport);
        }

        [Fact]
        public async Task DismissedCardsStoreTheirBackOffAndStayAway()
        {
            var (app, home) = await WithEveryCardAsync();

            // Keeps dismissing the first card until none is left, so every card is dismissed once.
            while (home.IntroCards.Count > 0)
            {
                await app.Do("do IntroCards.0.DismissCommand");
            }

            var settings = app.Host.IoC.Resolve<ILocalSettings>();
            // The care team, webshop, survey and news cards keep a dismiss count; the to-do,
            // untracked-changes and monthly report cards are checked only by date.
            Assert.Equal((1, DateTime.Today), (settings.CareTeamDismissCount, settings.CareTeamIntroCardDismissDate?.Date));
            Assert.Equal((1, 1, 1), (settings.WebshopIntroCardDismissCount, settings.SurveyIntroCardDismissCount, settings.NewsIntroCardDismissCount));
            Assert.All(new[] { settings.TodoIntroCardDismissDate, settings.UntrackedChangesIntroCardDismissDate, settings.MonthlyReportIntroCardDismissDate }, d => Assert.Equal(DateTime.Today, d?.Date));

            (app, home) = await RestartAsync(app);
            // After the restart the to-do is still due today, yet no card comes back, since each
            // is within its back-off.
            await AppDriver.Until(() => home.Categories[0].Subtitle == "Due today: 1", app.Output);
            Assert.Empty(home.IntroCards);
        }

        /// <summary>
        /// Each row holds the card, how often it was dismissed, the days since, and whether it
        /// shows again. For example, the care team card returns after 7 days on the first dismissal
        /// but not within 365 days after the third.
        /// </summary>
        [Theory]
        [InlineData(nameof(CareTeamIntroCard), 1, 6, false)]
        [InlineData(nameof(CareTeamIntroCard), 1, 7, true)]
        [InlineData(nameof(CareTeamIntroCard), 3, 365, false)]
        [InlineData(nameof(ChangeIndicatorIntroCard), 2, 29, false)]
        [InlineData(nameof(ChangeIndicatorIntroCard), 3, 90, true)]
        [InlineData(nameof(WebshopIntroCard), 1, 13, false)]
        [InlineData(nameof(WebshopIntroCard), 1, 14, true)]
        [InlineData(nameof(NewsIntroCard), 0, 20, false)]
        [InlineData(nameof(NewsIntroCard), 0, 21, true)]
        [InlineData(nameof(SurveyIntroCard), 0, 34, false)]
        [InlineData(nameof(SurveyIntroCard), 0, 35, true)]
        [InlineData(nameof(SurveyIntroCard), 2, 69, false)]
        [InlineData(nameof(ToDoIntroCard), 1, 0, false)]
        [InlineData(nameof(UntrackChangesIntroCard), 1, 1, true)]
        [InlineData(nameof(MonthlyReportIntroCard), 1, 0, false)]
        [InlineData(nameof(MonthlyReportIntroCard), 1, 31, true)]
        public void ADismissedCardComesBackAfterItsBackOff(string card, int dismissCount, int daysAgo, bool shown)
        {
            // The same time of day, daysAgo days back.
            var dismissed = DateTime.Now.AddDays(-daysAgo);
            // The to-do, untracked-changes and monthly report rules take only the date. The
            // default arm covers the monthly report card.
            var present = card switch
            {
                nameof(CareTeamIntroCard) => CareTeamIntroCard.ShouldPresent(dismissCount, dismissed),
                nameof(ChangeIndicatorIntroCard) => ChangeIndicatorIntroCard.ShouldPresent(dismissCount, dismissed),
                nameof(WebshopIntroCard) => WebshopIntroCard.ShouldPresent(dismissCount, dismissed),
                nameof(NewsIntroCard) => NewsIntroCard.ShouldPresent(dismissCount, dismissed),
                nameof(SurveyIntroCard) => SurveyIntroCard.ShouldPresent(dismissCount, dismissed),
                nameof(ToDoIntroCard) => ToDoIntroCard.ShouldPresent(dismissed),
                nameof(UntrackChangesIntroCard) => UntrackChangesIntroCard.ShouldPresent(dismissed),
                _ => MonthlyReportIntroCard.ShouldPresent(dismissed)
            };

            Assert.Equal(shown, present);
        }

        [Theory]
        [InlineData("NL", "https://lucy.example/nl/learn-more")]
        [InlineData("FI", "https://lucy.example/learn-more")]
        public async Task LearnMoreOpensTheCountrysPage(string country, string page)
        {
            // The country given to NewAccount decides which learn-more page opens.
            var (app, home) = await RestartAsync(await AppDriver.SignedInAsync(AppDriver.NewAccount(country: country)));
            await AppDriver.Until(() => home.IntroCards.Any(c => c.Type == IntroCardType.ChangeIndicator), app.Output);

            Assert.Equal("[browser] " + page, await Printed(() => Tap(app, home, IntroCardType.ChangeIndicator)));
        }

        [Fact]
        public async Task OnForegroundHomeHistoryAndNotebookCatchUp()
        {
            var first = await AppDriver.SignedInAsync(AppDriver.NewAccount());
            var code = await ConnectTransmitterAsync(first);
            var (app, home) = await RestartAsync(first);
            // The presenter's tabs 1 and 2 are History and Notebook, kept here to watch their
            // refresh buttons.
            var history = (InsightsViewModel)app.Host.Presenter.Tabs[1];
            var notebook = (NotebookViewModel)app.Host.Presenter.Tabs[2];
            await AppDriver.Until(() => !history.IsLoading && !notebook.IsLoading, app.Output);

            // While the app is in the background, a wet reading, an indicator change and a note
            // reach the store. Coming back to the foreground must update all three screens.
            await app.Do("background");
            AppDriver.Store.ReportTransmitterReading(code, TransmitterStatus.Wet);
            AppDriver.Store.RecordIndicatorChange(code, DateTime.UtcNow);
            await app.Host.IoC.Resolve<INotebookService>().SendNoteAsync(new Note("Slept well"));
            await app.Do("foreground");

            await AppDriver.Until(() => home.ChangeIndicatorSection.CurrentDiaperStatusText == "Wet" && history.IsRefreshButtonVisible && notebook.IsRefreshButtonVisible, app.Output);
        }

        [Fact]
        public async Task ConnectivityChangesArePublished()
        {
            var app = await AppDriver.StartAsync();
            var published = new List<NetworkAccess>();
            // The strong reference keeps the subscription alive through the test, and using
            // disposes it at the end.
            using var token = app.Host.IoC.Resolve<IMvxMessenger>().Subscribe<ConnectivityChangedMessage>(m => published.Add(m.NetworkAccess), MvxReference.Strong);

            await app.Do("offline");
            await app.Do("online");

            // Going offline and then online publishes exactly these two states, in order.
            Assert.Equal(new[] { NetworkAccess.None, NetworkAccess.Internet }, published);
        }

        [Fact]
        public async Task PullToRefreshAtMostOnceInTenSecondsAndEachTabRefreshesTheOther()
        {
            var first = await AppDriver.SignedInAsync(AppDriver.NewAccount());
            var code = await ConnectTransmitterAsync(first);
            var (app, home) = await RestartAsync(first);
            var history = (InsightsViewModel)app.Host.Presenter.Tabs[1];
            AppDriver.Store.ReportTransmitterReading(code, TransmitterStatus.Wet);
            // This refresh comes within ten seconds of Home's own load, so it is skipped and the
            // wet status doesn't show yet.
            await app.Do("do RetrieveDataCommand");
            Assert.NotEqual("Wet", home.ChangeIndicatorSection.CurrentDiaperStatusText);

            // Once ten seconds have passed, a refresh from the History tab also refreshes Home,
            // which then shows wet.
            await Task.Delay(TimeSpan.FromSeconds(10));
            await app.Do("notify DiaperChangeCrud");
            await app.Do("tab 1");
            await app.Do("do RetrieveDataCommand");
            await AppDriver.Until(() => home.ChangeIndicatorSection.CurrentDiaperStatusText == "Wet", app.Output);
            // The ten seconds count from the end of Home's refresh, which goes on after the status is shown.
            await app.SettledAsync();

            // The other direction: a new change, then a refresh from Home, brings an item into
            // History.
            AppDriver.Store.RecordIndicatorChange(code, DateTime.UtcNow);
            await Task.Delay(TimeSpan.FromSeconds(10));
            await app.Do("notify ToDoCrud");
            await app.Do("tab 0");
            await app.Do("do RetrieveDataCommand");
            await AppDriver.Until(() => history.HasAnyItems, app.Output);
        }
    }
}
