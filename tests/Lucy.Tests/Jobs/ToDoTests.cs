using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.Storage;
using Lucy.Core.Services.LucyApi;
using Lucy.Core.ViewModels;
using Lucy.Core.ViewModels.Add;
using Lucy.Core.ViewModels.Home;
using Lucy.Core.ViewModels.Home.IntroCards;
using Lucy.Core.ViewModels.Reminders;
using Lucy.Core.ViewModels.ToDo;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lucy.Tests.Jobs
{
    /// <summary>
    /// To-dos (J13), reminder and notification settings (J20), push registration and incoming notifications (N4, N5).
    /// </summary>
    public class ToDoTests
    {
        /// <summary>
        /// Formats a local date relative to today in the yyyy-MM-dd form that SetDate takes. For
        /// example, Day(-1) is yesterday.
        /// </summary>
        private static string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");

        private static List<string> Rows(IEnumerable<IToDoListItem> list) =>
            list.Select(t => t is ToDoListHeader h ? $"[{h.Type}]" : ((ToDoListItem)t).Title).ToList();

        private static async Task<ToDoViewModel> OpenToDosAsync(AppDriver app)
        {
            var home = await app.Screen<HomeViewModel>();
            // The to-do list opens from the first category, so the test waits until the home
            // screen has categories.
            await AppDriver.Until(() => home.HasCategories, app.Output);
            await app.Do("do CategorySelectedCommand Categories 0");
            return await app.Screen<ToDoViewModel>();
        }

        private static async Task AddAsync(AppDriver app, string title, string date)
        {
            // The command is not awaited because it runs until the editor closes.
            _ = app.Do("do AddCommand");
            await app.Screen<AddToDoViewModel>();
            await app.Do($"set ToDoTitle {title}");
            await app.Do($"do SetDate {date}");
            await app.Do("do PrimaryCommand");
            await app.Screen<ToDoViewModel>();
        }

        [Fact]
        public async Task ToDosAreAddedMarkedDoneEditedDeletedAndRestored()
        {
            var account = AppDriver.NewAccount();
            var app = await AppDriver.SignedInAsync(account);
            var todos = AppDriver.Store.FamilyOf(AppDriver.Store.FindUser(account.Email)).ToDos;
            var list = await OpenToDosAsync(app);

            _ = app.Do("do AddCommand");
            await app.Screen<AddToDoViewModel>();
            // Setting a time on a new, empty editor is reported in the output as an
            // InvalidOperationException.
            await app.Do("do SetTime 10:30");
            Assert.Contains("[error] InvalidOperationException", app.Output);
            await app.Do("do CloseCommand");
            // Yesterday's to-do lands under Today as overdue. The one five days ahead lands under
            // Upcoming.
            await AddAsync(app, "Buy diapers", Day(-1));
            await AddAsync(app, "Call the pharmacy", Day(5));
            Assert.Contains("[banner Checkbox] To-do added", app.Output);
            Assert.Equal(new[] { "[Today]", "Buy diapers", "[Upcoming]", "Call the pharmacy" }, Rows(list.ToDos));
            Assert.Equal(new[] { "Buy diapers", "Call the pharmacy" }, todos.Select(t => t.Title));

            // Marked done from the info modal, the overdue to-do leaves today.
            _ = app.Do("do ItemSelectedCommand ToDos 1");
            await app.Screen<TodoInfoModalViewModel>();
            await app.Do("do PrimaryCommand");
            // The Today header disappears along with its only row.
            await AppDriver.Until(() => Rows(list.ToDos).SequenceEqual(new[] { "[Upcoming]", "Buy diapers", "Call the pharmacy" }), app.Output);
            Assert.True(todos[0].Done);

            // Edit from the info modal opens the editor.
            _ = app.Do("do ItemSelectedCommand ToDos 2");
            await app.Screen<TodoInfoModalViewModel>();
            await app.Do("do SecondaryCommand");
            await app.Screen<AddToDoViewModel>();
            await app.Do("set ToDoTitle Call the pharmacy at 9");
            await app.Do("do PrimaryCommand");
            await AppDriver.Until(() => todos[1].Title == "Call the pharmacy at 9" && Rows(list.ToDos).Contains(todos[1].Title), app.Output);

            // Deleting a done to-do from the info modal offers undo, which restores it.
            _ = app.Do("do ItemSelectedCommand ToDos 1");
            await app.Screen<TodoInfoModalViewModel>();
            await app.Do("do SecondaryCommand");
            await AppDriver.Until(() => todos[0].Deleted && !Rows(list.ToDos).Contains("Buy diapers"), app.Output);
            Assert.Contains("[snackbar] To-do deleted", app.Output);
            await app.Do("undo");
            await AppDriver.Until(() => !todos[0].Deleted && Rows(list.ToDos).Contains("Buy diapers"), app.Output);

            await app.Do("notify ToDoCrud");
            Assert.True(list.IsRefreshButtonVisible);
            await app.Do("do RefreshCommand");
            Assert.False(list.IsRefreshButtonVisible);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task ClosingTheEditorOffersToReopenOnlyWhatWasTyped(bool unchanged)
        {
            var app = await AppDriver.SignedInAsync(AppDriver.NewAccount());
            await OpenToDosAsync(app);
            _ = app.Do("do AddCommand");
            await app.Screen<AddToDoViewModel>();
            // "show" leaves the editor untouched, so the unchanged case closes it without anything
            // typed.
            await app.Do(unchanged ? "show" : "set ToDoTitle Buy diapers");
            await app.Do("do CloseCommand");
            await app.Screen<ToDoViewModel>();

            if (unchanged)
            {
                // Closing without changes offers no discard to undo.
                Assert.DoesNotContain("[snackbar]", app.Output);
                return;
            }

            Assert.Contains("[snackbar] To-do discarded", app.Output);
            await app.Do("undo");
            Assert.Equal("Buy diapers", (await app.Screen<AddToDoViewModel>()).ToDoTitle);
        }

        [Fact]
        public async Task ReopenedEditorStillUndoesToTheSavedToDoAndTheSavedOneMovesSection()
        {
            var app = await AppDriver.SignedInAsync(AppDriver.NewAccount());
            var list = await OpenToDosAsync(app);
            await AddAsync(app, "Buy diapers", Day(0));
            _ = app.Do("do ItemSelectedCommand ToDos 1");
            await app.Screen<TodoInfoModalViewModel>();
            await app.Do("do SecondaryCommand");
            await app.Screen<AddToDoViewModel>();
            // The date is moved from today to tomorrow, so the closed editor differs from the
            // saved to-do.
            await app.Do($"do SetDate {Day(1)}");
            await app.Do("do CloseCommand");
            await app.Do("undo");
            Assert.Equal(DateTime.Today.AddDays(1), (await app.Screen<AddToDoViewModel>()).ToDoDateLocal?.Date);

            // Closed again, the editor still differs from the saved to-do, so the discard can be undone once more.
            await app.Do("do CloseCommand");
            // Splitting on the text yields one more part than it has occurrences, so 2 means the
            // discard snackbar was shown twice.
            Assert.Equal(2, app.Output.Split("[snackbar] To-do discarded").Length - 1);
            await app.Do("undo");
            await app.Screen<AddToDoViewModel>();
            await app.Do("do PrimaryCommand");

            // The only to-do of today is now the only upcoming one, in the same place of the list.
            await AppDriver.Until(() => Rows(list.ToDos).SequenceEqual(new[] { "[Upcoming]", "Buy diapers" }), app.Output);
        }

        [Fact]
        public async Task ReminderSwitchesRegisterPushTypesOrChangeTheHomeCards()
        {
            var account = AppDriver.NewAccount();
            var app = await AppDriver.SignedInAsync(account);
            var settings = app.Host.IoC.Resolve<ILocalSettings>();
            var home = await app.Screen<HomeViewModel>();
            // The webshop card is shown first, so hiding it later can be seen.
            await AppDriver.Until(() => home.IntroCards.OfType<WebshopIntroCard>().Any(), app.Output);
            await app.Do("tab 3");
            // The second row of the account tab's first section opens the reminders.
            await app.Do("do Items.0.Items.1.ItemTapCommand");
            await app.Screen<RemindersViewModel>();
            // The app scope must already hold AlertNewToDo before the switch turns it off.
            await AppDriver.Until(() => RegisteredTypes(account.Email, "app").Contains(NotificationType.AlertNewToDo), app.Output);

            // The switch has done its work, the push types registered, when its tap ends.
            await app.Do("do ItemSelectedCommand RemindersSections 0.0");
            // Switch 0.0 turns off only new-to-do alerts. Other types, such as new-note alerts,
            // stay registered.
            Assert.False(settings.AlertNewToDo);
            Assert.DoesNotContain(NotificationType.AlertNewToDo, RegisteredTypes(account.Email, "app"));
            Assert.Contains(NotificationType.AlertNewNote, RegisteredTypes(account.Email, "app"));

            // Switch 1.3 hides the webshop card on the home screen and stores that choice in the
            // settings.
            await app.Do("do ItemSelectedCommand RemindersSections 1.3");
            await AppDriver.Until(() => !home.IntroCards.OfType<WebshopIntroCard>().Any(), app.Output);
            Assert.False(settings.WebshopIntroCard);
        }

        [Fact]
        public async Task PushIsRegisteredAtHomeRefreshedByNotificationsAndUnregisteredOnSignOut()
        {
            var account = AppDriver.NewAccount();
            var app = await AppDriver.SignedInAsync(account);
            await AppDriver.Until(() => RegisteredTypes(account.Email, "ci").Contains(NotificationType.DiaperChanged), app.Output);
            Assert.Contains(NotificationType.ToDoCrud, RegisteredTypes(account.Email, "app"));
            Assert.DoesNotContain(NotificationType.DiaperChanged, RegisteredTypes(account.Email, "app"));

            var home = await app.Screen<HomeViewModel>();
            await app.Do("notify NoteCrud");
            Assert.False(home.IsRefreshButtonVisible);
            await app.Do("notify ToDoCrud");
            Assert.True(home.IsRefreshButtonVisible);

            await app.Do("tab 3");
            await app.Do("do Items.0.Items.0.ItemTapCommand");
            // With this single answer, sign-out goes through to the welcome screen.
            app.Answer("1");
            await app.Do("do LogoutCommand");
            await app.Screen<WelcomeViewModel>();
            // No scope is passed, so this checks that the user has no registrations in any scope.
            Assert.Empty(RegisteredTypes(account.Email));
        }

        private static List<NotificationType> RegisteredTypes(string email, string scope = null)
        {
            var user = AppDriver.Store.FindUser(email);
            // A null scope matches every registration. Each TemplatesJson is an array whose
            // entries carry an integer Type.
            return AppDriver.Store.NotificationRegistrations.Where(r => r.UserId == user.Id && (scope == null || r.Scope == scope))
                .SelectMany(r => JArray.Parse(r.TemplatesJson)).Select(t => (NotificationType)(int)t["Type"]).ToList();
        }

        /// <summary>
        /// ToDoHandler: today (overdue first, then timed, then all-day), upcoming (undated first, then by day, timed first),
        /// done before today (last done first), each under its header; a changed to-do moves and empty headers go.
        /// </summary>
        [Fact]
        public async Task TheListSortsIntoTodayUpcomingAndDoneAndMovesWhatChanges()
        {
            // Loads the host's real texts, so the header names come from the same localization the
            // app uses.
            var texts = new Lucy.Host.HostLocalizationService(new LogService());
            texts.Initialize(Localization.LocalizationPath);
            var now = DateTime.Now;
            // A timed date is 23:59 local on its day, converted to UTC. An untimed date keeps the
            // local midnight but is marked UTC. ModifiedDateTime goes back doneDaysAgo days, and
            // CreatedDateTime grows with the title's length.
            ToDoModel ToDo(string title, int? days, bool time = false, int? doneDaysAgo = null) => new ToDoModel
            {
                Title = title,
                ToDoId = title.GetHashCode(),
                // A date with a time is an instant (UTC); a date alone is the local day, as the editor sends them.
                Date = days == null ? (DateTime?)null : time ? DateTime.Today.AddDays(days.Value + 1).AddMinutes(-1).ToUniversalTime()
                    : DateTime.SpecifyKind(DateTime.Today.AddDays(days.Value), DateTimeKind.Utc),
                HasTime = time,
                Done = doneDaysAgo != null,
                ModifiedDateTime = now.AddDays(-(doneDaysAgo ?? 0)).ToUniversalTime(),
                CreatedDateTime = now.AddMinutes(title.Length).ToUniversalTime()
            };
            // Worked order: under Today, "overdue" (two days back) comes first, then timed "today
            // late", then all-day "today". Under Upcoming, "no date" comes first, then timed
            // "tomorrow late", then "tomorrow". Done items sort by last modified: "done yesterday"
            // (1 day) before "done long ago" (7 days), whatever their dates.
            var handler = new ToDoHandler(new ToDoServiceWith(
                ToDo("done long ago", -9, doneDaysAgo: 7), ToDo("tomorrow", 1), ToDo("no date", null), ToDo("today", 0),
                ToDo("done yesterday", 2, doneDaysAgo: 1), ToDo("tomorrow late", 1, true), ToDo("overdue", -2), ToDo("today late", 0, true)), texts);

            // The result is wrapped in an observable collection so that UpdateToDo can move rows
            // within it.
            var list = new MvvmCross.ViewModels.MvxObservableCollection<IToDoListItem>((await handler.GetToDos()).Value);
            var expected = new[] { "[Today]", "overdue", "today late", "today", "[Upcoming]", "no date", "tomorrow late", "tomorrow", "[Done]", "done yesterday", "done long ago" };
            Assert.Equal(expected, Rows(list));

            // Marking all three of today's to-dos done empties Today, so its header goes. They
            // join Done by modification, newest first: done yesterday (1), overdue (2), today (3),
            // today late (4), done long ago (7).
            handler.UpdateToDo(ToDo("today", 0, doneDaysAgo: 3), list);
            handler.UpdateToDo(ToDo("overdue", -2, doneDaysAgo: 2), list);
            handler.UpdateToDo(ToDo("today late", 0, true, doneDaysAgo: 4), list);

            expected = new[] { "[Upcoming]", "no date", "tomorrow late", "tomorrow", "[Done]", "done yesterday", "overdue", "today", "today late", "done long ago" };
            Assert.Equal(expected, Rows(list));
        }

        /// <summary>
        /// Returns a fixed list of to-dos. Every other member throws, since only loading is needed
        /// here.
        /// </summary>
        private class ToDoServiceWith : IToDoService
        {
            private readonly IList<ToDoModel> _toDos;

            public ToDoServiceWith(params ToDoModel[] toDos) => _toDos = toDos;

            public Task<ResponseData<IList<ToDoModel>>> GetToDosAsync() => Task.FromResult(new ResponseData<IList<ToDoModel>> { Value = _toDos });

            public Task<ResponseData<CrudResult>> AddToDoAsync(Core.Common.Models.ToDo toDo) => throw new NotSupportedException();

            public Task<ResponseData<CrudResult>> UpdateToDoAsync(Core.Common.Models.ToDo toDo) => throw new NotSupportedException();

            public Task<ResponseData> ChangeDoneStatusAsync(int? toDoId, bool done) => throw new NotSupportedException();

            public Task<ResponseData> DeleteToDoAsync(int? toDoId) => throw new NotSupportedException();

            public Task<ResponseData> RestoreToDoAsync(Core.Common.Models.ToDo toDo) => throw new NotSupportedException();

            public Task<ResponseData<IList<ToDoModel>>> GetToDoCardAsync() => throw new NotSupportedException();

            public void Dispose()
            {
            }
        }
    }
}
