/*
 * Drives a weekly insights screen from a doubly linked list of seven-day DiagramPage objects,
 * exactly one of which is current at a time. Diaper changes for a week are fetched from the
 * service and turned into axis labels, summary counts and a filtered, sorted item list. Navigation
 * grows the list lazily at either end, and SetCurrentPage swaps the current node, loading a page's
 * data only the first time. Messenger subscriptions patch pages, force a refresh or show the
 * refresh button. UpdateDiagram rebuilds the display from _currentPage, CurrentFilter and
 * _selectedItemDate after every change of page, filter, selection or data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Globalization;
using Lucy.Core.Common.Models;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using Lucy.Core.CI.Services.LucyApi;
using Lucy.Core.CI.Models;
using Lucy.Core.CI.ViewModels.Base;
using Lucy.Core.CI.ViewModels.History;
using Braritra.Shared.Logging;
using Braritra.Shared.Utilities;
using Braritra.Shared.Models;
using Braritra.Shared.Rest.Models;
using Lucy.Core.CI.Messages;
using Lucy.Core.Common.Messages;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.Storage;
using MvvmCross.ViewModels;
using Lucy.Core.Common.Models.Presentation;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Common.ViewModels.Base;
using Localization = Lucy.Core.Common.Services.Localization.Localization;

namespace Lucy.Core.CI.ViewModels.Insights
{
    public class InsightsViewModel : BaseTabViewModel
    {
        /// <summary>
        /// Lower bound for backward navigation: CanMovePrevious turns false once the current page
        /// starts on or before this date, so EnsurePreviousPage stops adding pages.
        /// </summary>
        private static readonly DateTime DiagramStartBoundary = new DateTime(2020, 1, 1);

        private readonly IDiaperChangeService _diaperChangeService;
        private readonly IUserService _userService;
        private readonly ILocalSettings _localSettings;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Reentry guard for ItemSelectionChanged: while it is set, nested calls made while other
        /// pages clear their selection return at once.
        /// </summary>
        private readonly DisposableFlag _selectionInProgress = new DisposableFlag();

        private int _changesCount;
        private HistoryFilter _currentFilter;
        /// <summary>
        /// Null until the first RetrieveDataAsync call creates the list, so members that
        /// dereference it without a null check, such as CanMovePrevious, NextStartDate, MoveNext
        /// and UpdateScale, rely on that call having run.
        /// </summary>
        private LinkedListNode<DiagramPage> _currentPage;
        private string _dateText;
        private int _fecesCount;
        /// <summary>
        /// Start of the week requested by RetrieveDataAsync: six days before today for a new list,
        /// so that today is the seventh day; otherwise the current page's start.
        /// </summary>
        private DateTime _initialStartDate;
        private bool _isMonthlyReportButtonVisible;
        private bool _isRefreshButtonVisible;
        /// <summary>
        /// UTC time taken just before the last successful fetch. TimestampsFetched compares server
        /// timestamps with it, and while it is null those lifted comparisons are false.
        /// </summary>
        private DateTime? _lastDataFetch;
        private int _leakageCount;
        private string _scale0;
        private string _scale1;
        private string _scale2;
        private string _scale3;
        private string _scale4;
        private string _scale5;
        /// <summary>
        /// Local date of the selected item on the current page; while it is set, UpdateDiagram
        /// lists only the changes on that date.
        /// </summary>
        private DateTime? _selectedItemDate;
        private int _skinIrritationCount;
        private int _toiletVisitsCount;

        public InsightsViewModel(IDiaperChangeService diaperChangeService,
            IUserService userService, ILocalSettings localSettings, IMvxMessenger messenger)
        {
            _diaperChangeService = diaperChangeService;
            _userService = userService;
            _localSettings = localSettings;
            _messenger = messenger;
            RetrieveDataCommand = new MvxAsyncCommand(RetrieveDataAsync);
            ApplyFilterCommand = new MvxCommand<HistoryFilter>(OnApplyFilter);
            ItemSelectedCommand = new MvxAsyncCommand<DiaperChangeItem>(OnItemSelected);
            MonthlyReportCommand = new MvxAsyncCommand(SendMonthlyReportAsync);

            Localization = LocalizationService.Localized.Insights;

            // Each token is kept in MessengerTokens because the MvvmCross messenger drops a
            // subscription once its token is no longer referenced.
            MessengerTokens.Add(Messenger.Subscribe<DiaperChangeCrudMessage>(async message => { await ChangeTracked(message); }));
            MessengerTokens.Add(Messenger.Subscribe<NewFamilyAssociatedMessage>(_ => { ForceRefresh(); }));
            MessengerTokens.Add(Messenger.Subscribe<NotificationReceivedMessage>(async msg => { await NotificationReceived(msg); }));
            MessengerTokens.Add(Messenger.Subscribe<TimestampsFetchedMessage>(TimestampsFetched));
            MessengerTokens.Add(Messenger.Subscribe<RefreshHistoryPageMessage>(async obj => await RetrieveDataAsync()));
        }

        public MvxCommand<HistoryFilter> ApplyFilterCommand { get; }

        /// <summary>
        /// Example: for a page that started six days ago, NextStartDate is tomorrow, which is not
        /// before now, so forward navigation is blocked.
        /// </summary>
        public bool CanMoveNext => NextStartDate < DateTime.Now;

        public bool CanMovePrevious => _currentPage.Value.StartDate > DiagramStartBoundary;

        public int ChangesCount
        {
            get => _changesCount;
            set => SetProperty(ref _changesCount, value);
        }

        public HistoryFilter CurrentFilter
        {
            get => _currentFilter;
            set
            {
                SetProperty(ref _currentFilter, value);
                // A filter change rebuilds the list and counters at once, without refetching data.
                UpdateDiagram();
            }
        }

        public DiagramPage CurrentPage => _currentPage.Value;

        public string DateText
        {
            get => _dateText;
            set => SetProperty(ref _dateText, value);
        }

        public int FecesCount
        {
            get => _fecesCount;
            set => SetProperty(ref _fecesCount, value);
        }

        public MvxObservableCollection<DiaperChangeItem> FilteredDiaperChangeItems { get; } = new MvxObservableCollection<DiaperChangeItem>();

        /// <summary>
        /// Computed on each read; UpdateDiagram raises its change notification after every rebuild.
        /// </summary>
        public bool HasAnyItems => FilteredDiaperChangeItems.Any();

        public bool IsMonthlyReportButtonVisible
        {
            get => _isMonthlyReportButtonVisible;
            set => SetProperty(ref _isMonthlyReportButtonVisible, value);
        }

        public bool IsRefreshButtonVisible
        {
            get => _isRefreshButtonVisible;
            set => SetProperty(ref _isRefreshButtonVisible, value);
        }

        public MvxAsyncCommand<DiaperChangeItem> ItemSelectedCommand { get; }

        public int LeakageCount
        {
            get => _leakageCount;
            set => SetProperty(ref _leakageCount, value);
        }

        public Common.Services.Localization.Localization.Insights Localization { get; }

        public MvxAsyncCommand MonthlyReportCommand { get; }

        /// <summary>
        /// Also used as the start date of the page that EnsureNextPage creates, which keeps pages
        /// exactly seven days apart.
        /// </summary>
        public DateTime NextStartDate => _currentPage.Value.StartDate.AddDays(7);

        private DateTime PreviousStartDate => _currentPage.Value.StartDate.AddDays(-7);

        public MvxAsyncCommand RetrieveDataCommand { get; }

        public string Scale0
        {
            get => _scale0;
            set => SetProperty(ref _scale0, value);
        }

        public string Scale1
        {
            get => _scale1;
            set => SetProperty(ref _scale1, value);
        }

        public string Scale2
        {
            get => _scale2;
            set => SetProperty(ref _scale2, value);
        }

        public string Scale3
        {
            get => _scale3;
            set => SetProperty(ref _scale3, value);
        }

        public string Scale4
        {
            get => _scale4;
            set => SetProperty(ref _scale4, value);
        }

        public string Scale5
        {
            get => _scale5;
            set => SetProperty(ref _scale5, value);
        }

        public int SkinIrritationCount
        {
            get => _skinIrritationCount;
            set => SetProperty(ref _skinIrritationCount, value);
        }

        public int ToiletVisitsCount
        {
            get => _toiletVisitsCount;
            set => SetProperty(ref _toiletVisitsCount, value);
        }

        /// <summary>
        /// Creates the following page if it is allowed. At the forward limit it returns the current
        /// page rather than null, whereas GetPreviousPage returns null at its limit.
        /// </summary>
        public DiagramPage GetNextPage()
        {
            EnsureNextPage();

            return _currentPage?.Next?.Value ?? _currentPage?.Value;
        }

        public DiagramPage GetPreviousPage()
        {
            EnsurePreviousPage();

            return _currentPage.Previous?.Value;
        }

        /// <summary>
        /// Does nothing at the forward limit, because EnsureNextPage adds no node there.
        /// </summary>
        public void MoveNext()
        {
            EnsureNextPage();
            if (_currentPage.Next != null)
            {
                SetCurrentPage(_currentPage.Next);
            }
        }

        public void MovePrevious()
        {
            EnsurePreviousPage();
            if (_currentPage.Previous != null)
            {
                SetCurrentPage(_currentPage.Previous);
            }
        }

        /// <summary>
        /// Refetches the week of the current page, or of a fresh one-page list when none exists
        /// yet.
        /// </summary>
        protected override async Task<bool> RetrieveDataAsync()
        {
            IsLoading = true;

            _initialStartDate = DateTime.Today.AddDays(-6);

            if (_currentPage != null)
            {
                _initialStartDate = _currentPage.Value.StartDate;
                // loadData is false because this method performs the fetch itself; a true value
                // would also start LoadCurrentPageIfNeeded.
                SetCurrentPage(_currentPage, false);
            }
            else
            {
                LinkedList<DiagramPage> pages = new LinkedList<DiagramPage>();
                SetCurrentPage(pages.AddFirst(new DiagramPage(_initialStartDate, Localization, ItemSelectionChanged)),
                    false);
            }

            // Taken before the request, so a change saved on the server while the request runs is
            // newer than _lastDataFetch and still shows the refresh button in TimestampsFetched.
            DateTime timestamp = DateTime.UtcNow;
            // Captured before the await so the result lands on the page that was current when the
            // request started, even if the user navigates in the meantime.
            DiagramPage page = _currentPage.Value;

            ResponseData<IList<DiaperChange>> diaperChangeResult =
                await Task.Run(() => _diaperChangeService.GetDiaperChangesAsync(_initialStartDate));

            // Runs even when the request fails: a null Value becomes an empty list and the page is
            // still marked initialized.
            UpdateCurrentPageData(page, diaperChangeResult.Value);
            UpdateDiagram();

            ResponseData<bool> hasDiaperChangeBeenRegisteredResult =
                await Task.Run(() => _diaperChangeService.HasDiaperChangeBeenRegisteredAsync());

            // On a failed check the button keeps its previous visibility instead of being hidden.
            IsMonthlyReportButtonVisible = hasDiaperChangeBeenRegisteredResult.IsSuccessful
                ? hasDiaperChangeBeenRegisteredResult.Value
                : IsMonthlyReportButtonVisible;

            IsLoading = false;

            if (diaperChangeResult.IsSuccessful)
            {
                // The home page is told to refresh only when this page had been flagged as stale.
                if (IsRefreshButtonVisible)
                {
                    _messenger.Publish(new RefreshHomePageMessage(this));
                }

                IsRefreshButtonVisible = false;
                _lastDataFetch = timestamp;
            }

            // Errors are handled after the state updates, so the diagram and loading flag are
            // already final when any error is shown.
            await HandleRequestError(diaperChangeResult.Error);

            return diaperChangeResult.IsSuccessful;
        }

        /// <summary>
        /// Patches the page whose week contains the change, then refetches the current page. The
        /// page is null when the change lies outside every loaded week, and then only the refetch
        /// happens. Unknown actions throw. If the patched page is the current one, the diagram is
        /// rebuilt again afterwards.
        /// </summary>
        private async Task ChangeTracked(DiaperChangeCrudMessage message)
        {
            DiagramPage page = FindDiagramPage(message.Payload);
            switch (message.Action)
            {
                case CrudAction.Created:
                case CrudAction.Restored:
                    page?.AddDiaperChange(message.Payload, CurrentFilter);
                    await RetrieveDataAsync();
                    break;
                case CrudAction.Deleted:
                    page?.RemoveDiaperChange(message.Payload, CurrentFilter);
                    await RetrieveDataAsync();
                    break;
                case CrudAction.Updated:
                    page?.UpdateDiaperChange(message.Payload, CurrentFilter);
                    await RetrieveDataAsync();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (page == CurrentPage)
            {
                UpdateDiagram();
            }
        }

        /// <summary>
        /// The Deleted message is also received by this view model's own ChangeTracked
        /// subscription, which removes the change from its page. The item is captured by the undo
        /// callback, so undo restores exactly this change.
        /// </summary>
        private void DeleteItem(DiaperChangeItem item, string message)
        {
            DiaperChange dto = item.GetDto();
            Messenger.Publish(new DiaperChangeCrudMessage(this, dto, dto, CrudAction.Deleted));

            // async void because it is handed to the snackbar as a plain undo callback.
            async void UndoAction()
            {
                await RestoreItem(item);
            }

            DialogService.ShowUndoSnackbar(message, UndoAction);
        }

        private async Task EditItem(DiaperChangeItem item)
        {
            DiaperChange diaperChange = item.GetDto();
            await ShowEditModal(diaperChange, diaperChange);
        }

        /// <summary>
        /// Adds a node only when none follows and the next week starts before now. The new page
        /// stays uninitialized until it becomes current and LoadCurrentPageIfNeeded fetches it.
        /// </summary>
        private void EnsureNextPage()
        {
            if (_currentPage.Next != null || !CanMoveNext)
            {
                return;
            }

            _currentPage.List.AddAfter(_currentPage,
                new DiagramPage(NextStartDate, Localization, ItemSelectionChanged));
        }

        /// <summary>
        /// Mirror of EnsureNextPage, one week earlier and bounded by DiagramStartBoundary.
        /// </summary>
        private void EnsurePreviousPage()
        {
            if (_currentPage.Previous != null || !CanMovePrevious)
            {
                return;
            }

            _currentPage.List.AddBefore(_currentPage,
                new DiagramPage(PreviousStartDate, Localization, ItemSelectionChanged));
        }

        /// <summary>
        /// Walks from the current node toward the week that contains the change's local timestamp,
        /// stepping back when it is earlier than a page's start and forward when it is at or after
        /// start plus seven days. Returns null when it runs off either end. Example: a timestamp
        /// ten days after the current start moves one node forward, whose range covers days 7 to
        /// 13, and that page is returned if the node exists.
        /// </summary>
        private DiagramPage FindDiagramPage(DiaperChange diaperChange)
        {
            DateTime timestamp = diaperChange.Timestamp.ToLocalTime();
            LinkedListNode<DiagramPage> current = _currentPage;
            while (current != null)
            {
                if (timestamp < current.Value.StartDate)
                {
                    current = current.Previous;
                }
                else if (timestamp >= current.Value.StartDate.AddDays(7))
                {
                    current = current.Next;
                }
                else
                {
                    return current.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Selection callback handed to every DiagramPage. It clears the selection on all other
        /// pages, and only when the changed page is current does it store the date of its first
        /// selected item and rebuild. Storing null when nothing is selected removes the date
        /// filter.
        /// </summary>
        private void ItemSelectionChanged(DiagramPage changedPage)
        {
            if (_selectionInProgress.IsSet)
            {
                return;
            }

            using (_selectionInProgress.Set())
            {
                foreach (DiagramPage page in _currentPage.List)
                {
                    if (page != changedPage)
                    {
                        page.ClearSelection();
                    }
                }

                if (changedPage != CurrentPage)
                {
                    return;
                }

                _selectedItemDate = changedPage.Items.FirstOrDefault(item => item.IsSelected)
                    ?.Date;

                UpdateDiagram();
            }
        }

        /// <summary>
        /// Fetches each page once; SetInitialized in UpdateCurrentPageData makes later visits
        /// return early. IsLoading is not cleared here; SetCurrentPage clears it on the page being
        /// left.
        /// </summary>
        private async Task LoadCurrentPageIfNeeded()
        {
            if (_currentPage.Value.IsInitialized)
            {
                return;
            }

            // Captured before the await so that navigating away during the request does not
            // redirect the result to another page.
            DiagramPage page = _currentPage.Value;
            page.IsLoading = true;

            // Reset values
            UpdateSummary();
            ResponseData<IList<DiaperChange>> diaperChangeResult =
                await Task.Run(() => _diaperChangeService.GetDiaperChangesAsync(page.StartDate));

            UpdateCurrentPageData(page, diaperChangeResult.Value);

            await HandleRequestError(diaperChangeResult.Error);
        }

        /// <summary>
        /// A new care team forces a full refresh, while change and care-team updates only show the
        /// refresh button. Other notification types are ignored.
        /// </summary>
        private async Task NotificationReceived(NotificationReceivedMessage message)
        {
            switch (message.NotificationType)
            {
                case NotificationType.NewCareTeamAssociated:
                    ForceRefresh();
                    break;
                case NotificationType.DiaperChangeCrud:
                case NotificationType.CareTeamUpdate:
                    IsRefreshButtonVisible = true;
                    break;
            }
        }

        private void OnApplyFilter(HistoryFilter filter)
        {
            // Acts as a toggle: choosing the active filter again switches back to Default.
            CurrentFilter = CurrentFilter == filter ? HistoryFilter.Default : filter;
        }

        /// <summary>
        /// A null modal result means the dialog closed without a choice. Close types other than
        /// Edit and Delete are ignored.
        /// </summary>
        private async Task OnItemSelected(DiaperChangeItem item)
        {
            ModalResult modalResult = await ShowInfoModal(item);
            if (modalResult == null)
            {
                return;
            }

            switch (modalResult.CloseType)
            {
                case ModalCloseType.Edit:
                    await EditItem(item);
                    break;
                case ModalCloseType.Delete:
                    DeleteItem(item, modalResult.Message);
                    break;
            }
        }

        /// <summary>
        /// Tracking and the Restored message happen only after a successful request. ChangeTracked
        /// handles that message by adding the change back to its page and refetching.
        /// </summary>
        private async Task RestoreItem(DiaperChangeItem item)
        {
            DiaperChange change = item.GetDto();
            bool shouldSendRestoredMessage =
                await HandleRequestAsync(_diaperChangeService.RestoreDiaperChangeAsync(change));
            if (!shouldSendRestoredMessage)
            {
                return;
            }

            AnalyticsHelper.TrackCrudEvent(item, CrudAction.Restored, item.Id);
            Messenger.Publish(new DiaperChangeCrudMessage(this, change, change, CrudAction.Restored));
        }

        /// <summary>
        /// Shows the limit alert when the monthly report channel is blocked. Otherwise it asks for
        /// confirmation and sends the request with the local UTC offset in TimeSpan form, for
        /// example "02:00:00" or "-05:00:00", and the UI culture name, for example "en-US".
        /// </summary>
        private async Task SendMonthlyReportAsync()
        {
            ResponseData<bool> result =
                await _userService.IsCommunicationTypeBlocked(CommunicationType.MonthlyReport);

            if (result.Value)
            {
                await DialogService.ShowGenericAlert(DialogsLocalization.EmailLimitTitle,
                    DialogsLocalization.EmailLimitDescription, DialogsLocalization.OK);
                return;
            }

            DateTime previousMonth = DateTime.Today;
            previousMonth = previousMonth.AddMonths(-1);
            // The full month name in the current culture, so in March the dialog names February.
            string previousMonthName = previousMonth.ToString("MMMM");
            string description = string.Format(Localization.MonthlyReportDialogDescription, previousMonthName);

            bool shouldSendReport = await DialogService.ShowTwoOptionsAlert(Localization.MonthlyReportDialogTitle,
                description, Localization.MonthlyReportDialogSend, Localization.MonthlyReportDialogCancel);
            if (!shouldSendReport)
            {
                return;
            }

            bool isSuccessful = await HandleRequestAsync(Task.Run(() => _diaperChangeService.SendMonthlyReportAsync(
                new MonthlyReport
                {
                    TimezoneOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now)
                        .ToString(),
                    CultureCode = CultureInfo.CurrentUICulture.Name
                })));

            if (isSuccessful)
            {
                // Set only on success, so a failed send leaves the intro card's dismiss date
                // unchanged.
                _localSettings.MonthlyReportIntroCardDismissDate = DateTime.Now;
            }
        }

        /// <summary>
        /// Leaves the old page without a selection and without a loading flag, switches nodes,
        /// updates the header and navigation flags, and, when loadData is true, fetches the page
        /// once and rebuilds. Because it is async void, callers continue before the load finishes.
        /// </summary>
        private async void SetCurrentPage(LinkedListNode<DiagramPage> page, bool loadData = true)
        {
            _currentPage?.Value?.ClearSelection();

            if (_currentPage?.Value != null)
            {
                _currentPage.Value.IsLoading = false;
            }

            _currentPage = page;
            DateTime startDate = _currentPage.Value.StartDate;
            // Adding six days gives a seven-day inclusive range, for example days 1 to 7.
            DateTime endDate = _currentPage.Value.StartDate.AddDays(6);
            SetDateText(startDate, endDate);

            await RaisePropertyChanged(nameof(CurrentPage));
            await RaisePropertyChanged(nameof(CanMoveNext));
            await RaisePropertyChanged(nameof(CanMovePrevious));

            if (!loadData)
            {
                return;
            }

            await LoadCurrentPageIfNeeded();

            UpdateDiagram();
        }

        /// <summary>
        /// Within one month only the end day is shown, for example "Mar 3 - 9"; across months both
        /// parts are shown, for example "Mar 28 - Apr 3". Both use the current culture's month
        /// abbreviations.
        /// </summary>
        private void SetDateText(DateTime startDate, DateTime endDate)
        {
            string startDateText = startDate.ToString("MMM d");
            string endDateText = startDate.Month == endDate.Month
                ? endDate.Day.ToString()
                : endDate.ToString("MMM d");

            DateText = $"{startDateText} - {endDateText}";
        }

        /// <summary>
        /// Passes the base handler a callback that reopens the same edit modal with the payloads it
        /// passes back.
        /// </summary>
        private async Task ShowEditModal(DiaperChange payload, DiaperChange originalPayload, bool editMode = true)
        {
            ModalResult result = await NavigationService.Navigate<TrackChangeViewModel,
                ModalParameter<DiaperChange>, ModalResult>(
                new ModalParameter<DiaperChange>(payload, originalPayload, editMode));

            HandleAddResult<DiaperChange>(result, (changePayload, originalChangePayload) =>
                ShowEditModal(changePayload, originalChangePayload, editMode));
        }

        private Task<ModalResult> ShowInfoModal(DiaperChangeItem item)
        {
            return NavigationService.Navigate<DiaperChangeInfoDialogViewModel, DiaperChangeItem,
                ModalResult>(item);
        }

        /// <summary>
        /// A newer family association forces a full refresh; otherwise newer change data only shows
        /// the refresh button. Before the first successful fetch both comparisons are false, so
        /// nothing happens.
        /// </summary>
        private void TimestampsFetched(TimestampsFetchedMessage message)
        {
            if (message.Timestamps.NewFamilyGroupLastAssociated > _lastDataFetch)
            {
                ForceRefresh();
            }
            else if (message.Timestamps.DiaperChangeLastUpdated > _lastDataFetch)
            {
                IsRefreshButtonVisible = true;
            }
        }

        /// <summary>
        /// Replacing a null list with an empty one lets the summary and diagram treat a failed
        /// fetch as a week with no entries.
        /// </summary>
        private void UpdateCurrentPageData(DiagramPage page, IList<DiaperChange> models)
        {
            page.DiaperChanges = models ?? new List<DiaperChange>();
            page.SetInitialized();
        }

        /// <summary>
        /// Takes the page's values for the current filter, keeps those on the selected date, and
        /// sorts them newest first with ties broken by descending id. Placement marks the ends of
        /// the timeline: one item is FirstAndLast, and three items become First, Middle and Last.
        /// ReplaceWith swaps the collection contents in one step.
        /// </summary>
        private void UpdateDiagram()
        {
            IOrderedEnumerable<DiaperChange> diagramValues = _currentPage?.Value?.UpdateDiagramValues(CurrentFilter)
                .Where(change => _selectedItemDate == null || change.Timestamp.ToLocalTime().Date == _selectedItemDate)
                .OrderByDescending(change => change.Timestamp)
                .ThenByDescending(change => change.DiaperChangeId);

            // Scale and summary are recalculated on every rebuild, and the summary ignores the
            // selected-date filter.
            UpdateScale();

            UpdateSummary();

            if (diagramValues != null && diagramValues.Any())
            {
                List<DiaperChangeItem> filteredValues = new List<DiaperChangeItem>();
                foreach (DiaperChange diaperChange in diagramValues)
                {
                    ItemPlacement itemPlacement = ItemPlacement.Middle;
                    if (diagramValues.Count() == 1)
                    {
                        itemPlacement = ItemPlacement.FirstAndLast;
                    }
                    else if (diagramValues.First() == diaperChange)
                    {
                        itemPlacement = ItemPlacement.First;
                    }
                    else if (diagramValues.Last() == diaperChange)
                    {
                        itemPlacement = ItemPlacement.Last;
                    }

                    filteredValues.Add(new DiaperChangeItem(diaperChange, Localization, itemPlacement));
                }

                FilteredDiaperChangeItems.ReplaceWith(filteredValues);
            }
            else
            {
                FilteredDiaperChangeItems.Clear();
            }

            RaisePropertyChanged(nameof(HasAnyItems));
        }

        /// <summary>
        /// Splits MaxScale into five equal steps using integer division. Example: MaxScale 23 gives
        /// a step of 4 and labels 0, 4, 8, 12, 16 and 20, so the top label can fall below MaxScale.
        /// </summary>
        private void UpdateScale()
        {
            int intervals = _currentPage.Value.MaxScale / 5;
            Scale0 = 0.ToString();
            Scale1 = intervals.ToString();
            Scale2 = (intervals * 2).ToString();
            Scale3 = (intervals * 3).ToString();
            Scale4 = (intervals * 4).ToString();
            Scale5 = (intervals * 5).ToString();
        }

        /// <summary>
        /// Counts every change on the current page regardless of filter or selected date; a missing
        /// page or list gives zero for every counter.
        /// </summary>
        private void UpdateSummary()
        {
            IList<DiaperChange> diaperChanges = _currentPage?.Value?.DiaperChanges;
            ChangesCount = diaperChanges != null ? diaperChanges.Count(m => m.ChangedAbsorbentProduct) : 0;
            LeakageCount = diaperChanges != null ? diaperChanges.Count(m => m.Leakage) : 0;
            FecesCount = diaperChanges != null ? diaperChanges.Count(m => m.Feces) : 0;
            SkinIrritationCount = diaperChanges != null ? diaperChanges.Count(m => m.SkinIrritation) : 0;
            ToiletVisitsCount = diaperChanges != null ? diaperChanges.Count(m => m.ToiletVisit) : 0;
        }
    }
}
