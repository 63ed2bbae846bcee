/*
 * Drives a signed-in app through AppDriver against the shared in-memory store to cover the
 * notebook: paging by day, votes on another member's note, a refresh after a NoteCrud
 * notification, adding, editing, deleting and undoing notes, and notes written offline that are
 * kept, warned about at sign-out and sent later. Other tests build OfflineNotesStorageService,
 * SyncNotesService and NotebookHandler directly, with small fakes of the notebook service and the
 * offline store. The helper Layout renders a list as one string, with notes as their text and
 * headers as "[n]", where n is the number of days before the local today. This lets order and
 * headers be checked together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Braritra.Shared.Rest.Exceptions;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Services.LucyApi;
using Lucy.Core.Services.Notes;
using Lucy.Core.Services.Sync;
using Lucy.Core.ViewModels.Add;
using Lucy.Core.ViewModels.Menu.MyAccount;
using Lucy.Core.ViewModels.Notebook;
using Lucy.Core.ViewModels.Notebook.Items;
using LucyApi;
using MvvmCross.ViewModels;
using Xunit;

namespace Lucy.Tests.Jobs
{
    /// <summary>
    /// J12 the notebook (by day, paged, add, edit, delete and undo, votes, refresh) and N3 notes written offline.
    /// </summary>
    public class NotebookTests
    {
        [Fact]
        public async Task NotebookPagesByDayVotesOnAnotherMembersNoteAndRefreshes()
        {
            var account = AppDriver.NewAccount();
            var me = AppDriver.Store.FindUser(account.Email);
            var family = AppDriver.Store.FamilyOf(me);
            // Bram joins the same family, so his notes appear in this account's notebook as notes
            // it can vote on but does not own.
            var bram = AppDriver.Store.CreateUser($"bram.{Guid.NewGuid():N}@example.com", "Bram Visser", account.Password, "NL");
            bram.FamilyId = family.Id;
            family.MemberIds.Add(bram.Id);
            // There are 22 notes, one per day going back, each a minute before now so none lies in
            // the future. The first page holds 20, and LoadMore brings the last 2.
            for (var day = 0; day < 22; day++)
            {
                family.Notes.Add(BramsNote(bram, 900000 + day, DateTime.UtcNow.AddDays(-day).AddMinutes(-1)));
            }

            var app = await AppDriver.SignedInAsync(account);
            var notebook = await OpenNotebook(app);
            await AppDriver.Until(() => Notes(notebook).Count == 20, app.Output);
            await app.Do("do LoadMoreCommand");

            Assert.Equal(22, Notes(notebook).Count);
            // Every note is on a different day, so the expected layout has exactly one header
            // before each note, for example "[0] Note 900000 [1] Note 900001 …".
            Assert.Equal(string.Join(" ", Notes(notebook).Select(n => $"[{(DateTime.Today - n.Date.Date).Days}] {n.Text}")), Layout(notebook.Items));

            var note = Notes(notebook)[0];
            var record = family.Notes.Single(n => n.Id == note.Id);
            // Items.1 is the newest note, because Items.0 is its day header.
            await app.Do("do Items.1.ChangeVoteCommand");
            // The vote must reach the store's record. A second ChangeVote takes it back, leaving
            // no voters and 0 votes.
            await AppDriver.Until(() => record.VoterIds.Contains(me.Id));
            Assert.True(note.IsUpvoted);
            Assert.Equal(1, note.Votes);
            await app.Do("do Items.1.ChangeVoteCommand");
            await AppDriver.Until(() => record.VoterIds.Count == 0 && !note.IsUpvoted);
            Assert.Equal(0, note.Votes);

            // A note added in the store stays unseen until the NoteCrud notification shows the
            // refresh button. The refresh then loads the new note at the top as the newest.
            family.Notes.Add(BramsNote(bram, 900100, DateTime.UtcNow));
            await app.Do("notify NoteCrud");
            Assert.True(notebook.IsRefreshButtonVisible);
            await app.Do("do RefreshCommand");
            Assert.Equal("Note 900100", Notes(notebook)[0].Text);
            Assert.False(notebook.IsRefreshButtonVisible);
        }

        [Fact]
        public async Task NoteIsAddedAfterUndoOfItsDiscardEditedDeletedAndRestored()
        {
            var account = AppDriver.NewAccount();
            var family = AppDriver.Store.FamilyOf(AppDriver.Store.FindUser(account.Email));
            var app = await AppDriver.SignedInAsync(account);
            var texts = app.Host.IoC.Resolve<ILocalizationService>().Localized;
            var notebook = await OpenNotebook(app);

            // A command that opens a screen for its result runs on until that screen closes.
            _ = app.Do("do AddCommand");
            // The editor's save command cannot run while the text is empty.
            Assert.False((await app.Screen<AddNoteViewModel>()).PrimaryCommand.CanExecute(null));
            await app.Do("set NoteText Pills at eight");
            await app.Do("do CloseCommand");
            // Closing the editor with text typed shows the discard snackbar, and undo reopens the
            // editor with the same text.
            Assert.Contains($"[snackbar] {texts.NewNote.NoteCanceledSnackbar}", app.Output);
            await app.Do("undo");
            Assert.Equal("Pills at eight", (await app.Screen<AddNoteViewModel>()).NoteText);
            await app.Do("do PrimaryCommand");
            await AppDriver.Until(() => app.Output.Contains($"[banner Checkbox] {texts.NewNote.NoteAdded}"), app.Output);
            var record = Assert.Single(family.Notes);
            var note = Assert.Single(Notes(notebook));
            Assert.Equal((record.Id, "Pills at eight", true), (note.Id, note.Text, note.IsOwner));

            // The command is not awaited because it runs until the info dialog closes. Items 1 is
            // the note below its header.
            _ = app.Do("do ItemSelectedCommand Items 1");
            await app.Screen<NoteInfoDialogViewModel>();
            // The dialog's primary command opens the same note in the editor in edit mode.
            await app.Do("do PrimaryCommand");
            Assert.True((await app.Screen<AddNoteViewModel>()).IsEditMode);
            await app.Do("set NoteText Pills at nine");
            await app.Do("do PrimaryCommand");
            await AppDriver.Until(() => note.Text == "Pills at nine", app.Output);
            Assert.Equal("Pills at nine", record.Text);

            _ = app.Do("do ItemSelectedCommand Items 1");
            await app.Screen<NoteInfoDialogViewModel>();
            await app.Do("do DeleteCommand");
            // The list must be fully empty, which shows that the day header goes together with the
            // last note of its day.
            await AppDriver.Until(() => notebook.Items.Count == 0 && app.Output.Contains($"[snackbar] {texts.Notebook.NoteDeletedSnackbar}"), app.Output);
            Assert.True(record.Deleted);
            await app.Do("undo");
            // Undo restores the record and brings back both the note and its header.
            await AppDriver.Until(() => !record.Deleted && Notes(notebook).Count == 1 && notebook.Items.Count == 2);
        }

        [Fact]
        public async Task NoteWrittenOfflineIsKeptWarnsAtSignOutAndIsSentOnForeground()
        {
            var account = AppDriver.NewAccount();
            var family = AppDriver.Store.FamilyOf(AppDriver.Store.FindUser(account.Email));
            var app = await AppDriver.SignedInAsync(account);
            var offlineNotes = app.Host.IoC.Resolve<IOfflineNotesStorageService>();
            await OpenNotebook(app);
            await app.Do("offline");
            _ = app.Do("do AddCommand");
            await app.Screen<AddNoteViewModel>();
            await app.Do("set NoteText Written offline");
            // While offline, saving keeps the note in the offline store and sends nothing to the
            // service.
            await app.Do("do PrimaryCommand");
            await app.Screen<NotebookViewModel>();

            Assert.Equal("Written offline", Assert.Single(offlineNotes.OfflineNotes).Text);
            Assert.Empty(family.Notes);

            await app.Do("tab 3");
            await app.Do("do Items.0.Items.0.ItemTapCommand");
            await app.Screen<MyAccountViewModel>();
            // These answers are queued for the dialogs that the sign-out brings up. With them, the
            // user stays signed in.
            app.Answer("1", "2");
            await app.Do("do LogoutCommand");
            // Signing out with notes still waiting shows the pending-items dialog.
            Assert.Contains(app.Host.IoC.Resolve<ILocalizationService>().Localized.Dialogs.CancelPendingItemsTitle, app.Output);
            Assert.True(app.Host.IoC.Resolve<ISecurityManager>().User.Identity.IsAuthenticated);

            // The first app of a test run is the only one told of the network (NetworkConnectivityService keeps the
            // last state in a static field), so the note goes out as the app comes to the foreground.
            await app.Do("online");
            await app.Do("foreground");
            // The note reaches the store exactly once, and the offline list is emptied.
            await AppDriver.Until(() => family.Notes.Count(n => n.Text == "Written offline") == 1 && offlineNotes.OfflineNotes.Count == 0);
        }

        [Fact]
        public async Task NoteWrittenOfflineWhileTheOthersAreSentIsKeptForTheNextSend()
        {
            // A fresh data folder: the notes waiting to be sent are kept in the preferences.
            await AppDriver.StartAsync();
            // The first send stays open until the test completes this source, so a second note can
            // be added while that send is still running.
            var sending = new TaskCompletionSource<ResponseData>();
            var storage = new OfflineNotesStorageService(new NotebookSending(sending.Task), new LogService());
            // This call is not awaited, so it stays in the first, held send.
            var first = storage.AddOfflineNoteAndSync(new Note("Sent"), CancellationToken.None);
            // Any later send from the fake answers with an offline error, so this note cannot go
            // out yet.
            await storage.AddOfflineNoteAndSync(new Note("Written meanwhile"), CancellationToken.None);

            // Completing the first send must remove only the note that went out in it.
            sending.SetResult(new ResponseData());
            await first;

            Assert.Equal("Written meanwhile", Assert.Single(storage.OfflineNotes).Text);
            // A new service instance, with no notebook service, reads the same preferences, which
            // shows that the kept note was persisted.
            Assert.Equal("Written meanwhile", Assert.Single(new OfflineNotesStorageService(null, new LogService()).OfflineNotes).Text);
        }

        [Fact]
        public async Task OfflineNotesThatTheServiceRefusedAreSentAgainAMinuteLater()
        {
            var storage = new OfflineNotesRefusedOnce();
            // The fake store refuses the first sync. The other dependencies are passed as null
            // because this path does not use them.
            new SyncNotesService(storage, null, null, new LogService()).RestartSyncNotes();

            // The 75-second delay gives the retry after a minute some room to spare, so the test
            // fails instead of hanging if the retry never comes.
            var sentAgain = await Task.WhenAny(storage.SentAgain.Task, Task.Delay(TimeSpan.FromSeconds(75)));

            Assert.Same(storage.SentAgain.Task, sentAgain);
        }

        [Fact]
        public async Task TodayIsTheLocalDayWhereItIsNotTheUtcDay()
        {
            // After 10:00 UTC it is already tomorrow 14 hours ahead; before, it is still yesterday 12 hours behind.
            var zone = Environment.GetEnvironmentVariable("TZ");
            // The POSIX Etc signs are inverted, so Etc/GMT-14 is UTC+14. For example, 15:00 UTC
            // becomes 05:00 the next day, and 03:00 UTC under Etc/GMT+12 (UTC-12) becomes 15:00
            // the day before.
            Environment.SetEnvironmentVariable("TZ", DateTime.UtcNow.Hour >= 10 ? "Etc/GMT-14" : "Etc/GMT+12");
            // TimeZoneInfo caches the local zone, so the cache is cleared for DateTime.Today to
            // follow the new TZ.
            TimeZoneInfo.ClearCachedData();
            try
            {
                var app = await AppDriver.SignedInAsync(AppDriver.NewAccount());
                var notebook = await OpenNotebook(app);
                await AppDriver.Until(() => notebook.CurrentDate != default && !notebook.IsLoading, app.Output);

                Assert.NotEqual(DateTime.UtcNow.Date, DateTime.Today);
                // The header must name the local today, not the UTC day.
                Assert.Equal($"{notebook.Localization.Today}, {DateTime.Today:MMM d}", notebook.CurrentDateText);
            }
            finally
            {
                // If TZ was unset before, zone is null and setting null removes the variable
                // again.
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Theory]
        [InlineData(6)]
        [InlineData(2)]
        [InlineData(4)]
        public void PagesOfNotesGetOneHeaderPerDayNewestFirst(int firstPage)
        {
            // Model(id, daysAgo, hour) puts notes 6 and 5 today (15:00 and 10:00), 4 yesterday, 3
            // and 2 two days ago, and 1 three days ago. A split at 2 falls between days, 4 falls
            // inside day 2, and 6 leaves AddRange empty.
            var notes = new[] { Model(6, 0, 15), Model(5, 0, 10), Model(4, 1), Model(3, 2, 14), Model(2, 2, 9), Model(1, 3) };
            var (handler, list) = NewList();

            handler.ReplaceItems(notes.Take(firstPage), list);
            // When the first page ends inside a day, the next page must join that day and not add
            // a second "[2]" header.
            handler.AddRange(notes.Skip(firstPage), list);

            Assert.Equal("[0] 6 5 [1] 4 [2] 3 2 [3] 1", Layout(list));
        }

        [Fact]
        public void InsertedAndDeletedNotesKeepOneHeaderPerDay()
        {
            var (handler, list) = NewList();
            handler.ReplaceItems(new[] { Model(4, 1), Model(1, 3) }, list);

            // Note 3 opens a new "[2]" header and note 7 a "[0]" at the top. Note 2, from
            // yesterday at 08:00, goes under the existing "[1]" after note 4 at 12:00.
            handler.InsertItem(Model(3, 2), list);
            handler.InsertItem(Model(7, 0), list);
            handler.InsertItem(Model(2, 1, 8), list);
            Assert.Equal("[0] 7 [1] 4 2 [2] 3 [3] 1", Layout(list));

            handler.DeleteItem(list.OfType<NoteItem>().Single(n => n.Id == 3), list);
            handler.DeleteItem(list.OfType<NoteItem>().Single(n => n.Id == 4), list);
            // Deleting note 3 removes its now-empty "[2]" header. Deleting note 4 keeps "[1]"
            // because note 2 remains.
            Assert.Equal("[0] 7 [1] 2 [3] 1", Layout(list));
        }

        private static async Task<NotebookViewModel> OpenNotebook(AppDriver app)
        {
            // Waits for all four tabs to exist before switching to the notebook tab.
            await AppDriver.Until(() => app.Host.Presenter.Tabs.Count == 4, app.Output);
            await app.Do("tab 2");
            return await app.Screen<NotebookViewModel>();
        }

        private static List<NoteItem> Notes(NotebookViewModel notebook)
        {
            return notebook.Items.OfType<NoteItem>().ToList();
        }

        private static NoteRecord BramsNote(UserAccount bram, int id, DateTime createdUtc)
        {
            return new NoteRecord { Id = id, AuthorId = bram.Id, AuthorName = bram.Name, Text = $"Note {id}", CreatedUtc = createdUtc };
        }

        private static NoteModel Model(int id, int daysAgo, int hour = 12)
        {
            // The time is built in local time and then converted to UTC, so the header day follows
            // the local calendar.
            return new NoteModel { Id = id, Text = id.ToString(), CreatedDateTime = DateTime.Today.AddDays(-daysAgo).AddHours(hour).ToUniversalTime() };
        }

        private static (NotebookHandler, MvxObservableCollection<INotebookItem>) NewList()
        {
            // The handler gets a callback that does nothing and the default notebook texts.
            return (new NotebookHandler(_ => Task.CompletedTask, new Localization.Notebook()), new MvxObservableCollection<INotebookItem>());
        }

        private static string Layout(IEnumerable<INotebookItem> items)
        {
            return string.Join(" ", items.Select(i => i is NoteItem note ? note.Text : $"[{(DateTime.Today - i.Date).Days}]"));
        }

        /// <summary>
        /// A service whose first send of the offline notes answers when the test says so; later sends fail, as offline.
        /// </summary>
        private class NotebookSending : INotebookService
        {
            /// <summary>
            /// Holds the first send only until it has been handed out. After that it is null, so
            /// every later send fails as if offline.
            /// </summary>
            private Task<ResponseData> _firstSend;

            public NotebookSending(Task<ResponseData> firstSend) => _firstSend = firstSend;

            public Task<ResponseData> SendNotesListAsync(IEnumerable<Note> notes)
            {
                var send = _firstSend ?? Task.FromResult(new ResponseData { Error = new ServiceUnreachableException("offline") });
                _firstSend = null;
                return send;
            }

            public Task<ResponseData<IList<NoteModel>>> GetNotebookItemsAsync(int count, NoteModel item) => throw new NotSupportedException();

            public Task<ResponseData<CrudResult>> SendNoteAsync(Note note) => throw new NotSupportedException();

            public Task<ResponseData<CrudResult>> UpdateNoteAsync(Note note) => throw new NotSupportedException();

            public Task<ResponseData> DeleteNoteAsync(Note note) => throw new NotSupportedException();

            public Task<ResponseData> RestoreNoteAsync(Note note) => throw new NotSupportedException();

            public Task<ResponseData> UpvoteNoteAsync(Note note) => throw new NotSupportedException();

            public Task<ResponseData> DownvoteNoteAsync(Note note) => throw new NotSupportedException();

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// One note waiting; the service refuses the first send (the notes stay) and takes the next.
        /// </summary>
        private class OfflineNotesRefusedOnce : IOfflineNotesStorageService
        {
            private int _sends;

            public TaskCompletionSource SentAgain { get; } = new TaskCompletionSource();

            public IList<Note> OfflineNotes { get; set; } = new List<Note> { new Note("Written offline") };

            public Task SyncOfflineNotes(CancellationToken cancellationToken)
            {
                // The first call leaves the note in place, as if it were refused. The second call
                // clears it and signals the test.
                if (++_sends == 2)
                {
                    OfflineNotes.Clear();
                    SentAgain.SetResult();
                }

                return Task.CompletedTask;
            }

            public Task AddOfflineNoteAndSync(Note note, CancellationToken cancellationToken) => throw new NotSupportedException();

            public void ClearAllNotes() => throw new NotSupportedException();
        }
    }
}
