/*
 * Drives the notebook tab. It loads notes in pages of 20 through INotebookService and hands the
 * results to a NotebookHandler, which fills Items with notes and date sections. It also handles
 * voting, selection, add, edit, delete and restore. Messages from other screens update the list in
 * place, force a full reload, or show a refresh button when the server reports data newer than the
 * last successful fetch. Votes are applied to the note at once and reconciled when the request
 * ends, and only the newest request per note settles the final state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Braritra.Shared.Models;
using Braritra.Shared.Logging;
using Lucy.Core.Common.Messages;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Models.Presentation;
using Lucy.Core.Common.Services.Dialogs;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Common.Utilities;
using Lucy.Core.CI.ViewModels.Base;
using Lucy.Core.Services.LucyApi;
using Lucy.Core.ViewModels.Add;
using Lucy.Core.ViewModels.Notebook.Items;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Lucy.Core.ViewModels.Notebook
{
    public partial class NotebookViewModel : BaseTabViewModel
    {
        /// <summary>
        /// Page size; a page shorter than this marks the end of the data.
        /// </summary>
        private const int ItemsBatchCount = 20;
        private readonly INotebookService _notebookService;
        /// <summary>
        /// Updated after each successful fetch; while true, LoadMoreCommand cannot execute.
        /// </summary>
        private bool _noMoreItems;
        /// <summary>
        /// UTC time taken just before the last successful full fetch started. While null, the
        /// lifted comparisons in TimestampsFetched are false, so they trigger nothing.
        /// </summary>
        private DateTime? _lastDataFetch;
        private readonly NotebookHandler _notebookHandler;
        private bool _isRefreshButtonVisible;
        private DateTime _currentDate;
        private bool _filterActive;
        private bool _isLoadingMore;

        public NotebookViewModel(INotebookService notebookService)
        {
            _notebookService = notebookService;
            Localization = LocalizationService.Localized.Notebook;

            RefreshCommand = new MvxAsyncCommand(RetrieveDataAsync);
            // Load more is blocked during a full load, during another page load, and after the
            // last page, which keeps page requests from overlapping.
            LoadMoreCommand = new MvxAsyncCommand(OnLoadMoreAsync, () => !IsLoading && !IsLoadingMore && !_noMoreItems);
            ItemSelectedCommand = new MvxAsyncCommand<INotebookItem>(OnItemSelected);
            AddCommand = new MvxAsyncCommand(() => OnAddAsync());

            _notebookHandler = new NotebookHandler(OnChangeVoteAsync, Localization);

            // MvvmCross keeps a subscription alive only while its token is referenced, so each
            // token is stored.
            MessengerTokens.Add(Messenger.Subscribe<NoteCrudMessage>(NoteSaved));
            MessengerTokens.Add(Messenger.Subscribe<NewFamilyAssociatedMessage>(_ => ForceRefresh()));
            MessengerTokens.Add(Messenger.Subscribe<NotificationReceivedMessage>(NotificationReceived));
            MessengerTokens.Add(Messenger.Subscribe<TimestampsFetchedMessage>(TimestampsFetched));

            // NoItems depends on the collection, so every change to Items re-raises it.
            Items.CollectionChanged += (sender, e) => RaisePropertyChanged(() => NoItems);
        }

        public MvxAsyncCommand RefreshCommand { get; }
        public MvxAsyncCommand LoadMoreCommand { get; }
        public MvxAsyncCommand<INotebookItem> ItemSelectedCommand { get; }
        public MvxAsyncCommand AddCommand { get; }
        public MvxObservableCollection<INotebookItem> Items { get; } = new MvxObservableCollection<INotebookItem>();
        public Lucy.Core.Common.Services.Localization.Localization.Notebook Localization { get; }
        public string CurrentDateText => $"{Localization.Today}, {CurrentDate:MMM d}";
        
        /// <summary>
        /// True only after a successful load that left no rows. It stays false while loading and
        /// before init succeeds, so the empty state is not shown during a first load or after a
        /// failure.
        /// </summary>
        public bool NoItems => !Items.Any() && !IsLoading && WasInitSuccessful == true;

        public bool IsRefreshButtonVisible
        {
            get => _isRefreshButtonVisible;
            set => SetProperty(ref _isRefreshButtonVisible, value);
        }

        public DateTime CurrentDate
        {
            get => _currentDate;
            set
            {
                // CurrentDateText is derived from CurrentDate, so it is re-raised only when the
                // date actually changes.
                if (SetProperty(ref _currentDate, value)) RaisePropertyChanged(() => CurrentDateText);
            }    
        }

        public bool FilterActive
        {
            get => _filterActive;
            set => SetProperty(ref _filterActive, value);
        }

        public bool IsLoadingMore
        {
            get => _isLoadingMore;
            set
            {
                // IsLoadingMore is part of LoadMoreCommand's guard, so the command is re-evaluated
                // whenever it flips.
                if (SetProperty(ref _isLoadingMore, value)) LoadMoreCommand.RaiseCanExecuteChanged();
            }
        }

        protected override async Task<bool> RetrieveDataAsync()
        {
            IsLoading = true;
            // The timestamp is taken before the request, so server changes made while the request
            // is in flight still count as newer than _lastDataFetch.
            var timestamp = DateTime.UtcNow;

            var (notebookItems, wasInitSuccessful) = await GetNotebookItemsAsync();

            // ReplaceItems runs whether or not the fetch succeeded.
            _notebookHandler.ReplaceItems(notebookItems, Items);

            IsLoading = false;

            // Only a successful fetch hides the refresh button and moves _lastDataFetch, so a
            // failed reload leaves a pending update prompt in place.
            if (wasInitSuccessful)
            {
                IsRefreshButtonVisible = false;
                _lastDataFetch = timestamp;
            }

            return wasInitSuccessful;
        }

        protected override void ForceRefresh()
        {
            // The list is emptied before base.ForceRefresh runs.
            Items.Clear();
            base.ForceRefresh();
        }

        protected override void OnIsLoadingChanged()
        {
            base.OnIsLoadingChanged();

            // IsLoading feeds both LoadMoreCommand's guard and NoItems, so both are re-evaluated.
            LoadMoreCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => NoItems);
        }

        protected override void OnWasInitSuccessfulChanged()
        {
            RaisePropertyChanged(() => NoItems);
        }

        private async Task OnAddAsync(Note payload = null, Note originalPayload = null)
        {
            var result = await NavigationService
                .Navigate<AddNoteViewModel, ModalParameter<Note>, ModalResult>(
                    new ModalParameter<Note>(payload, originalPayload));
            // A null result counts as a cancel, which does nothing.
            var closeType = result?.CloseType ?? ModalCloseType.Cancel;
            switch (closeType)
            {
                case ModalCloseType.Success:
                    DialogService.ShowBanner(result?.Message);
                    break;
                case ModalCloseType.Undo:
                    DialogService.ShowUndoSnackbar(result?.Message,
                        async () => await OnAddAsync(result?.Payload as Note, result?.OriginalPayload as Note));
                    break;
            }
        }        
        
        private async Task<(IEnumerable<NoteModel> notebookItems, bool wasInitSuccessful)> GetNotebookItemsAsync(
            NoteModel lastItem = null)
        {
            // A null lastItem asks for the first page; otherwise the page after that note is
            // requested.
            var result = await _notebookService.GetNotebookItemsAsync(ItemsBatchCount, lastItem);
            if (result.IsSuccessful)
            {
                // E.g. a page of 20 keeps paging open and a page of 13 ends it. A last page of
                // exactly 20 leads to one more request, which then returns fewer.
                _noMoreItems = result.Value.Count < ItemsBatchCount;
                LoadMoreCommand.RaiseCanExecuteChanged();
            }

            // Errors from both full loads and page loads are handled here.
            await HandleRequestError(result?.Error);

            // CurrentDate is refreshed on every fetch, success or not, so the header follows the
            // device clock across midnight.
            CurrentDate = DateTime.Now;
            return (result.Value ?? Enumerable.Empty<NoteModel>(), result.IsSuccessful);
        }
        
        private async Task OnLoadMoreAsync()
        {
            IsLoadingMore = true;

            // The last note row is the paging cursor and section rows are skipped. With no notes
            // nothing is requested, and the flag still resets.
            var lastItem = Items?.OfType<NoteItem>().LastOrDefault();
            if (lastItem != null)
            {
                var (notebookItems, _) = await GetNotebookItemsAsync(lastItem.Item);
                // The success flag is discarded; errors were already handled inside
                // GetNotebookItemsAsync.
                _notebookHandler.AddRange(notebookItems, Items);
            }

            IsLoadingMore = false;
        }

        private async Task ChangeVoteAsync(NoteItem note)
        {
            // Each call stores its task on the note, replacing any earlier one, and applies its
            // result only if no later call has replaced it. E.g. two quick taps start tasks A and
            // B, B waits for A inside VoteAsync, and only B's result is applied.
            var currentVoteTask = VoteAsync(note);

            note.CurrentVoteTask = currentVoteTask;

            var currentVote = await currentVoteTask;

            if (currentVoteTask == note.CurrentVoteTask)
            {
                note.SetVoteIfNeeded(currentVote);
            }
        }

        private async Task<VoteType> VoteAsync(NoteItem note)
        {
            // The state before the toggle decides the direction: an upvoted note is downvoted,
            // otherwise it is upvoted.
            var wasUpvoted = note.IsUpvoted;

            // successfulVote is the last confirmed state to fall back on: the earlier request's
            // result if one exists, otherwise the state shown before this call. Waiting here also
            // runs requests for the same note one after another.
            var successfulVote = note.CurrentVoteTask != null ? 
                await note.CurrentVoteTask : 
                note.IsUpvoted ? VoteType.Up : VoteType.Down;

            // The toggle and count change are shown before the server call.
            note.IsUpvoted = !note.IsUpvoted;
            
            if (wasUpvoted)
            {
                note.Votes -= 1;
                var downvoteTask = Task.Run(() => _notebookService.DownvoteNoteAsync(note.GetDto()));
                if (!await HandleRequestAsync(downvoteTask))
                {
                    // E.g. a note at 5 votes and upvoted shows 4 and not upvoted. On failure Up is
                    // returned, and SetVoteIfNeeded restores 5 and upvoted if this is still the
                    // latest request.
                    return successfulVote;
                }
                
                AnalyticsHelper.TrackEvent("Note downvoted", note.Id);
                return VoteType.Down;
            }
            note.Votes += 1;
            
            var upvoteTask = Task.Run(() => _notebookService.UpvoteNoteAsync(note.GetDto()));
            if (!await HandleRequestAsync(upvoteTask))
            {
                return successfulVote;
            }
            
            AnalyticsHelper.TrackEvent("Note upvoted", note.Id);
            return VoteType.Up;
        }

        private async Task OnItemSelected(INotebookItem item)
        {
            // Only the owner's notes open the info dialog; section rows and other users' notes are
            // ignored.
            if (!(item is NoteItem note) || !note.IsOwner) return;

            var result = await ShowInfoModal(note);
            // A null result does nothing.
            if (result == null) return;

            switch (result.CloseType)
            {
                case ModalCloseType.Edit:
                    await EditItem(note);
                    break;
                case ModalCloseType.Delete:
                    DeleteItem(note, result.Message);
                    break;
            }
        }

        private async Task EditItem(NoteItem item)
        {
            var dto = item.GetDto();

            // The same DTO is passed as both the edited payload and the original.
            await ShowEditModal(dto, dto);
        }

        private async Task ShowEditModal(Note payload, Note originalPayload, bool editMode = true)
        {
            var result = await NavigationService.Navigate<AddNoteViewModel, ModalParameter<Note>, ModalResult>(new ModalParameter<Note>(payload, originalPayload, editMode));
            // HandleAddResult receives a callback that reopens the edit modal with the payloads it
            // supplies, keeping the same edit mode.
            HandleAddResult<Note>(result, (p, op) => ShowEditModal(p, op, editMode));
        }

        private void NoteSaved(NoteCrudMessage message)
        {
            // Created and Updated change the list in place. Deleted and Restored are skipped,
            // since this view model changes Items itself before publishing those. Any other action
            // throws.
            switch (message.Action)
            {
                case CrudAction.Created:
                    _notebookHandler.InsertItem(new NoteModel(message.Payload), Items);
                    break;
                case CrudAction.Updated:
                    _notebookHandler.UpdateItem(new NoteModel(message.Payload), Items);
                    break;
                case CrudAction.Deleted:
                case CrudAction.Restored:
                    return;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void DeleteItem(NoteItem item, string message)
        {
            // The row leaves Items at once and other screens are told through the Deleted message;
            // undo hands the same item to RestoreItem.
            _notebookHandler.DeleteItem(item, Items);

            Messenger.Publish(new NoteCrudMessage(this, item.GetDto(), CrudAction.Deleted));

            DialogService.ShowUndoSnackbar(message, async () => await RestoreItem(item));
        }

        private async Task RestoreItem(NoteItem item)
        {
            var note = item.GetDto();
            // The row comes back only if the server restore succeeds. It is re-inserted from the
            // kept NoteModel, not from the DTO.
            if (await HandleRequestAsync(_notebookService.RestoreNoteAsync(note)))
            {
                AnalyticsHelper.TrackCrudEvent(item, CrudAction.Restored, item.Id);

                Messenger.Publish(new NoteCrudMessage(this, note, CrudAction.Restored));

                _notebookHandler.InsertItem(item.Item, Items);
            }
        }

        private Task<ModalResult> ShowInfoModal(NoteItem item)
        {
            return NavigationService.Navigate<NoteInfoDialogViewModel, NoteItem, ModalResult>(item);
        }

        private Task OnChangeVoteAsync(NoteItem note)
        {
            // The vote is started without being awaited, so the command ends at once and further
            // taps can start new votes; ordering is handled in ChangeVoteAsync.
            ChangeVoteAsync(note);
            return Task.CompletedTask;
        }

        private void NotificationReceived(NotificationReceivedMessage message)
        {
            // A note change only shows the refresh button, while a new care team association
            // reloads everything; other types are ignored.
            switch (message.NotificationType)
            {
                case NotificationType.NoteCrud:
                    IsRefreshButtonVisible = true;
                    return;
                case NotificationType.NewCareTeamAssociated:
                    ForceRefresh();
                    return;
            }
        }

        private void TimestampsFetched(TimestampsFetchedMessage message)
        {
            // Both timestamps are compared with the start of the last successful fetch. A newer
            // family association reloads at once, while a newer note update only shows the refresh
            // button.
            if (message.Timestamps.NewFamilyGroupLastAssociated > _lastDataFetch)
            {
                ForceRefresh();
            }
            else if (message.Timestamps.NoteLastUpdated > _lastDataFetch)
            {
                IsRefreshButtonVisible = true;
            }
        }
    }
}
