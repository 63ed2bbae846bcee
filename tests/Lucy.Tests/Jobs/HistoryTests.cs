/*
 * Drives the signed-in app through its text commands to test tracking a diaper change, the History
 * screen and the monthly report. Each test checks both the view models and the records that
 * AppDriver.Store holds for its own new account. HistoryWith stores changes through the app's
 * diaper-change service and then opens tab 1, so the History screen only gets the seeded changes
 * through its refresh button and RetrieveDataCommand. Local turns a day offset into a UTC
 * timestamp, and FamilyOf turns an account into its stored family. The last theory builds a
 * DiagramPage directly, with no app, to check how the chart scale is rounded.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Lucy.Core.CI.Models;
using Lucy.Core.CI.Services.LucyApi;
using Lucy.Core.CI.ViewModels;
using Lucy.Core.CI.ViewModels.History;
using Lucy.Core.CI.ViewModels.Insights;
using Lucy.Core.CI.ViewModels.UntrackedChanges;
using Lucy.Core.Common.ViewModels.Base;
using LucyApi;
using Xunit;

namespace Lucy.Tests.Jobs
{
    /// <summary>
    /// Tracking a diaper change (J14), the History tab (J16) and the monthly report (J17).
    /// </summary>
    public class HistoryTests
    {
        /// <summary>
        /// Midnight today plus the given days and hours in local time, converted to UTC. For
        /// example, Local(-1, 12) is noon yesterday on the local clock, so the tests can place
        /// changes on local days while the stored timestamps stay in UTC.
        /// </summary>
        private static DateTime Local(int days, int hour = 0) => DateTime.Today.AddDays(days).AddHours(hour).ToUniversalTime();

        /// <summary>
        /// Finds the stored user by e-mail and then that user's family, which holds the account's
        /// diaper changes and transmitter record.
        /// </summary>
        private static Family FamilyOf((string Email, string Password) account) => AppDriver.Store.FamilyOf(AppDriver.Store.FindUser(account.Email));

        /// <summary>
        /// Each change goes through the app's own IDiaperChangeService, and the test fails if any
        /// add is not successful. Only then does the History screen load, so it has to pick the
        /// changes up through a refresh.
        /// </summary>
        private static async Task<InsightsViewModel> HistoryWith(AppDriver app, params DiaperChange[] changes)
        {
            foreach (var change in changes)
            {
                Assert.True((await app.Host.IoC.Resolve<IDiaperChangeService>().AddDiaperChangeAsync(change)).IsSuccessful);
            }

            await app.Do("tab 1");
            var history = await app.Screen<InsightsViewModel>();
            // The DiaperChangeCrud notification makes the refresh button appear.
            // RetrieveDataCommand hides it again, which shows that the returned screen has
            // reloaded after the adds.
            await app.Do("notify DiaperChangeCrud");
            Assert.True(history.IsRefreshButtonVisible);
            await app.Do("do RetrieveDataCommand");
            Assert.False(history.IsRefreshButtonVisible);
            return history;
        }

        [Fact]
        public async Task ChangeTrackedFromTheTabsReachesHistory()
        {
            var account = AppDriver.NewAccount();
            var app = await AppDriver.SignedInAsync(account);
            await app.Do("tab 1");
            var history = await app.Screen<InsightsViewModel>();
            // The first load has to finish first, so that the counts checked at the end start from
            // a loaded, empty page.
            await AppDriver.Until(() => history.CurrentPage.IsInitialized && !history.IsLoading);

            // The task is left unawaited; the test goes on by waiting for the track screen itself.
            _ = app.Do("do TrackChangeCommand");
            var track = await app.Screen<TrackChangeViewModel>();
            // With no event selected, the primary command can't run, and the driver's output says
            // so.
            await app.Do("do PrimaryCommand");
            Assert.Contains("PrimaryCommand is not available now.", app.Output);
            // Selects events 0 and 2, which the stored record below shows as a changed absorbent
            // product and feces, with leakage off.
            await app.Do("do SelectedEventChangedCommand Events 0");
            await app.Do("do SelectedEventChangedCommand Events 2");
            await app.Do("set CommentText after lunch");
            // The date is set five hours ahead on the local clock, yet ChangeDateUtc must lie
            // within the two minutes up to now, so the future time is not taken.
            await app.Do($"set ChangeDateUtc {DateTime.Now.AddHours(5):yyyy-MM-dd HH:mm}");
            Assert.InRange(track.ChangeDateUtc, DateTime.UtcNow.AddMinutes(-2), DateTime.UtcNow);
            await app.Do("do PrimaryCommand");

            await app.Screen<InsightsViewModel>();
            Assert.Contains("Change tracked", app.Output);
            // Exactly one change must be stored for the family, with the flags, comment and
            // timestamp the screen held.
            var stored = Assert.Single(FamilyOf(account).DiaperChanges);
            Assert.True(stored.ChangedAbsorbentProduct && stored.Feces && !stored.Leakage);
            Assert.Equal(("after lunch", track.ChangeDateUtc), (stored.Comment, stored.Timestamp));
            // History picks up the new change without any refresh command: one change, one with
            // feces, one list item.
            await AppDriver.Until(() => history.ChangesCount == 1 && history.FecesCount == 1 && history.FilteredDiaperChangeItems.Count == 1);
        }

        [Fact]
        public async Task ChangeDiscardedOnTheTrackScreenCanBeReopened()
        {
            var app = await AppDriver.SignedInAsync(AppDriver.NewAccount());
            _ = app.Do("do TrackChangeCommand");
            await app.Screen<TrackChangeViewModel>();
            // Closing a screen with nothing selected shows no snackbar.
            await app.Do("do CloseCommand");
            Assert.DoesNotContain("[snackbar]", app.Output);

            _ = app.Do("do TrackChangeCommand");
            await AppDriver.Until(() => app.Top is TrackChangeViewModel);
            await app.Do("do SelectedEventChangedCommand Events 3");
            // Closing after a selection shows a snackbar, and undo from it reopens the screen with
            // event 3 still selected.
            await app.Do("do CloseCommand");
            Assert.Contains("[snackbar]", app.Output);
            await app.Do("undo");
            var reopened = await app.Screen<TrackChangeViewModel>();
            Assert.True(reopened.Events[3].Selected);
        }

        [Fact]
        public async Task UntrackedChangeOfTheIndicatorIsConfirmed()
        {
            var account = AppDriver.NewAccount();
            // A random seven-digit suffix, zero-padded, keeps this test's transmitter code apart
            // from the codes of other tests in the shared store.
            var code = "12341" + Random.Shared.Next(10000000).ToString("D7");
            FamilyOf(account).Transmitter = new TransmitterRecord { Code = code };
            // The indicator change is recorded one second ago, before sign-in, so Home finds an
            // untracked change on its first load. The returned record is checked at the end.
            var detected = AppDriver.Store.RecordIndicatorChange(code, DateTime.UtcNow.AddSeconds(-1));
            var app = await AppDriver.SignedInAsync(account);
            var home = (Lucy.Core.ViewModels.Home.HomeViewModel)app.Top;

            await AppDriver.Until(() => home.IntroCards.Any(c => c is UntrackChangesIntroCard));
            // The card is tapped at the index where it is found by type, not at a fixed index.
            _ = app.Do($"do IntroCardSelected IntroCards {home.IntroCards.IndexOf(home.IntroCards.First(c => c is UntrackChangesIntroCard))}");
            var untracked = await app.Screen<UntrackedChangesViewModel>();
            await AppDriver.Until(() => untracked.HasItems);
            await app.Do("do ItemSelectedCommand Items 0");
            await app.Do("do TrackSelectedCommand");
            var track = await app.Screen<TrackChangeViewModel>();
            // A change taken over from the indicator keeps its detected time and its first event:
            // the date can't be edited and event 0 can't be deselected.
            Assert.False(track.CanChangeDate);
            Assert.True(track.Events[0].Selected && !track.Events[0].CanDeselect);
            await app.Do("do SelectedEventChangedCommand Events 3");
            await app.Do("do PrimaryCommand");

            await app.Screen<Lucy.Core.ViewModels.Home.HomeViewModel>();
            // The record the store created is the object that changed: it is no longer untracked,
            // leakage is set, and the signed-in user is named as the one who modified it.
            Assert.False(detected.IsUntracked);
            Assert.True(detected.Leakage && detected.ModifiedById == AppDriver.Store.FindUser(account.Email).Id);
        }

        [Fact]
        public async Task WeekChartFiltersDaysAndWeeksComeFromTheStoredChanges()
        {
            var app = await AppDriver.SignedInAsync(AppDriver.NewAccount());
            // Four changes: one today, two yesterday at 12:00 and 13:00, and one eight days ago,
            // which falls on the page before the current seven days.
            var history = await HistoryWith(app,
                new DiaperChange { Timestamp = Local(0), ChangedAbsorbentProduct = true, Leakage = true },
                new DiaperChange { Timestamp = Local(-1, 12), ChangedAbsorbentProduct = true, Feces = true },
                new DiaperChange { Timestamp = Local(-1, 13), ToiletVisit = true },
                new DiaperChange { Timestamp = Local(-8, 12), ChangedAbsorbentProduct = true, SkinIrritation = true });

            // Only the shown week is counted. ChangesCount is 2 because it counts only changed
            // absorbent products, so the toilet-only visit doesn't count. Skin irritation is 0
            // because that change is eight days old.
            Assert.Equal((2, 1, 1, 1, 0), (history.ChangesCount, history.LeakageCount, history.FecesCount, history.ToiletVisitsCount, history.SkinIrritationCount));
            // The seven bars end with today. Yesterday's bar is 2 because each record counts,
            // toilet visits included.
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 2, 1 }, history.CurrentPage.Items.Select(i => i.Value));
            // The three list items of the week are marked first, middle and last, in order.
            Assert.Equal(new[] { ItemPlacement.First, ItemPlacement.Middle, ItemPlacement.Last }, history.FilteredDiaperChangeItems.Select(i => i.Placement));

            // The Changes filter keeps only records with a changed absorbent product, so
            // yesterday's bar drops to 1 and the list to two items. Applying the same filter again
            // goes back to the default.
            await app.Do("do ApplyFilterCommand Changes");
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 1, 1 }, history.CurrentPage.Items.Select(i => i.Value));
            Assert.Equal(2, history.FilteredDiaperChangeItems.Count);
            await app.Do("do ApplyFilterCommand Changes");
            Assert.Equal(HistoryFilter.Default, history.CurrentFilter);

            // Selecting bar 5, yesterday, narrows the list to that day with the newest change
            // first.
            await app.Do("set CurrentPage.Items.5.IsSelected true");
            Assert.Equal(new[] { Local(-1, 13), Local(-1, 12) }, history.FilteredDiaperChangeItems.Select(i => i.Item.Timestamp));

            // The page before holds only the eight-day-old change. Moving next returns to the
            // current week, where CanMoveNext turns false.
            history.MovePrevious();
            await AppDriver.Until(() => history.CurrentPage.IsInitialized && history.ChangesCount == 1 && history.SkinIrritationCount == 1);
            Assert.True(history.CanMoveNext);
            history.MoveNext();
            await AppDriver.Until(() => history.ChangesCount == 2 && !history.CanMoveNext);

            // Swiped back to this week while an older week still loads: each week keeps its own changes.
            var older = await app.Host.MainThread.InvokeAsync(async () =>
            {
                history.MovePrevious();
                history.MovePrevious();
                // Yields on the main thread until the older page is actually loading, so both
                // moves forward happen while that load is still running.
                while (!history.CurrentPage.IsLoading)
                {
                    await Task.Yield();
                }

                var loading = history.CurrentPage;
                history.MoveNext();
                history.MoveNext();
                return loading;
            });
            // Waits until the older page is done or the counts change, then for the app to settle.
            // The current week must still show only its own two changes and three items.
            await AppDriver.Until(() => older.IsInitialized || history.ChangesCount != 2, app.Output);
            await app.SettledAsync();
            Assert.Equal(2, history.ChangesCount);
            Assert.Equal(3, history.FilteredDiaperChangeItems.Count);
        }

        [Fact]
        public async Task ChangeIsEditedOrDeletedFromItsInfoDialogAndUndoRestoresIt()
        {
            var account = AppDriver.NewAccount();
            var app = await AppDriver.SignedInAsync(account);
            // A single change with only the absorbent product changed. The stored record is the
            // object later checked after the edit, the delete and the undo.
            var history = await HistoryWith(app, new DiaperChange { Timestamp = Local(0), ChangedAbsorbentProduct = true });
            var stored = Assert.Single(FamilyOf(account).DiaperChanges);

            // Item 0 opens its info dialog, and the dialog's primary command opens the track
            // screen in edit mode with the stored events selected.
            _ = app.Do("do ItemSelectedCommand FilteredDiaperChangeItems 0");
            await app.Screen<DiaperChangeInfoDialogViewModel>();
            await app.Do("do PrimaryCommand");
            var edit = await app.Screen<TrackChangeViewModel>();
            Assert.True(edit.IsEditMode && edit.Events[0].Selected);
            // Adding event 4 gives the stored record a toilet visit, and History's count follows.
            await app.Do("do SelectedEventChangedCommand Events 4");
            await app.Do("do PrimaryCommand");
            await app.Screen<InsightsViewModel>();
            Assert.True(stored.ToiletVisit);
            await AppDriver.Until(() => history.ToiletVisitsCount == 1);

            _ = app.Do("do ItemSelectedCommand FilteredDiaperChangeItems 0");
            await app.Screen<DiaperChangeInfoDialogViewModel>();
            // Deleting sets Deleted on the stored record. Undo from the snackbar clears it and
            // brings the item back into the list.
            await app.Do("do DeleteCommand");
            await app.Screen<InsightsViewModel>();
            Assert.True(stored.Deleted);
            Assert.Contains("[snackbar] Change deleted", app.Output);
            await AppDriver.Until(() => !history.HasAnyItems && history.ChangesCount == 0);

            await app.Do("undo");
            await AppDriver.Until(() => !stored.Deleted && history.ChangesCount == 1 && history.HasAnyItems);
        }

        [Fact]
        public async Task MonthlyReportIsConfirmedMailedAndLimited()
        {
            var account = AppDriver.NewAccount();
            var app = await AppDriver.SignedInAsync(account);
            // Noon on the first of this month, one month back, in local time and then UTC. So the
            // change always lies in the previous calendar month.
            var lastMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1, 12, 0, 0).AddMonths(-1).ToUniversalTime();
            var history = await HistoryWith(app, new DiaperChange { Timestamp = lastMonth, ChangedAbsorbentProduct = true, Leakage = true });
            Assert.True(history.IsMonthlyReportButtonVisible);
            // Counts only this account's monthly-report mails in the shared outbox.
            int Mails() => AppDriver.Store.Outbox.Count(m => m.Recipient == account.Email && m.Kind == "MonthlyReport");

            // With answer 2 to the confirmation, no mail is sent.
            app.Answer("2");
            await app.Do("do MonthlyReportCommand");
            Assert.Equal(0, Mails());

            // Three confirmed requests send three mails, and the last one holds the month's
            // counts.
            app.Answer("1", "1", "1");
            for (var i = 0; i < 3; i++)
            {
                await app.Do("do MonthlyReportCommand");
            }

            Assert.Contains("Diaper changes: 1", AppDriver.Store.LastMessageTo(account.Email, "MonthlyReport").Text);
            Assert.Contains("Leakages: 1", AppDriver.Store.LastMessageTo(account.Email, "MonthlyReport").Text);
            // A fourth confirmed request is refused with the e-mail limit message, and the mail
            // count stays at three.
            app.Answer("1");
            await app.Do("do MonthlyReportCommand");
            Assert.Contains("E-mail limit reached", app.Output);
            Assert.Equal(3, Mails());
        }

        /// <summary>
        /// Rows pair the highest day with the expected scale: at least 10, rounded up to the next
        /// ten up to 50, and to the next hundred above 50. For example, 11 gives 20, 51 gives 100
        /// and 120 gives 200.
        /// </summary>
        [Theory]
        [InlineData(0, 10)]
        [InlineData(10, 10)]
        [InlineData(11, 20)]
        [InlineData(50, 50)]
        [InlineData(51, 100)]
        [InlineData(60, 100)]
        [InlineData(120, 200)]
        public void ChartScaleRoundsTheHighestDayUp(int highest, int maxScale)
        {
            // DiagramPage takes the localized insights texts, so they are loaded from the
            // localization path first.
            var texts = new Lucy.Host.HostLocalizationService(new Braritra.Shared.Logging.LogService());
            texts.Initialize(Lucy.Core.Common.Services.Localization.Localization.LocalizationPath);
            var page = new DiagramPage(DateTime.Today, texts.Localized.Insights, null);
            page.Items[2].Value = highest;

            page.CalculateHeightsAndMaxScale();

            Assert.Equal(maxScale, page.MaxScale);
            // Each bar's height is its value divided by the scale; for example, 60 with a scale of
            // 100 gives 0.6.
            Assert.Equal(highest / (float)maxScale, page.Items[2].Height);
        }
    }
}
