/*
 * Drives the home tab: it loads transmitter status and loved-one data, rebuilds the category list
 * and intro cards, and keeps them in step with messenger events and push notifications.
 * RetrieveDataAsync is the main load path. It is throttled to one run per ten seconds, and it must
 * fill Categories before intro cards are built, because the card handler receives that list.
 * Events either force a full refresh, fetch only the transmitter status, or just show the refresh
 * button. Status results are copied into LucyContext, and the time of the last successful status
 * fetch decides which server timestamps trigger a refresh.
 */
using Braritra.Shared.Localization;
using Braritra.Shared.Notifications;
using Braritra.Shared.Rest.Models;
using Lucy.Core.CI.Messages;
using Lucy.Core.CI.Models;
using Lucy.Core.CI.Services.LucyApi;
using Lucy.Core.CI.Utilities;
using Lucy.Core.CI.ViewModels;
using Lucy.Core.CI.ViewModels.Base;
using Lucy.Core.Common.Messages;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.Notifications;
using Lucy.Core.Common.Services.Storage;
using Lucy.Core.Common.Utilities;
using Lucy.Core.Common.ViewModels;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Services.LucyApi;
using Lucy.Core.Services.Misc;
using Lucy.Core.ViewModels.CareAdvice;
using Lucy.Core.ViewModels.Family;
using Lucy.Core.ViewModels.Home.IntroCards;
using Lucy.Core.ViewModels.LovedOne;
using Lucy.Core.ViewModels.ToDo;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using static Lucy.Core.Common.Services.Localization.Localization;

namespace Lucy.Core.ViewModels.Home
{
    public partial class HomeViewModel : BaseTabViewModel
    {
        /// <summary>
        /// This is the throttle window for RetrieveDataAsync: with a last refresh at 12:00:00, a
        /// call at 12:00:05 sees 12:00:10 as later and returns false without fetching.
        /// </summary>
        private const int MaximumRefreshFrequencyInSeconds = 10;

        private readonly ICareAdviceService _careAdviceService;
        private readonly IDiaperChangeService _diaperChangeService;
        private readonly IUserService _userService;
        private readonly IntroCardsHandler _introCardsHandler;
        private readonly ILocalSettings _localSettings;
        private readonly ILovedOneService _lovedOneService;
        private readonly INotificationManager _notificationManager;
        private readonly ITransmitterService _transmitterService;
        private readonly IMvxMessenger _messenger;

        private bool _isRefreshButtonVisible;
        /// <summary>
        /// Set after every RetrieveDataAsync run that is not throttled, whether the requests
        /// succeeded or not. While it is null, the throttle comparison is false and never skips.
        /// </summary>
        private DateTime? _lastRefresh;
        /// <summary>
        /// Set only on a successful status fetch. While it is null, the comparisons in
        /// TimestampsFetched are false and no timestamp triggers a refresh.
        /// </summary>
        private DateTime? _lastStatusFetch;
        /// <summary>
        /// Marks a pending status refresh. ViewAppearing and RefreshNeeded each clear it before
        /// fetching, so the fetch runs once.
        /// </summary>
        private bool _mustRefreshStatus;

        public HomeViewModel(
            ITransmitterService transmitterService,
            INotificationManager notificationManager,
            ILocalSettings localSettings,
            ILovedOneService lovedOneService,
            IntroCardsHandler introCardsHandler,
            ICareAdviceService careAdviceService,
            IDiaperChangeService diaperChangeService,
            IUserService userService,
            IMvxMessenger messenger)
        {
            _transmitterService = transmitterService;
            _notificationManager = notificationManager;
            _localSettings = localSettings;
            _lovedOneService = lovedOneService;
            _careAdviceService = careAdviceService;
            _diaperChangeService = diaperChangeService;
            _userService = userService;

            _introCardsHandler = introCardsHandler;
            // Lets the handler remove cards through the same path as a manual dismissal, which
            // keeps IntroCards and HasIntroCards in step.
            _introCardsHandler.OnItemDismissed = OnIntroCardDismissed;

            _messenger = messenger;

            Localization = LocalizationService.Localized.Home;

            // The sections are built through the IoC container so their own dependencies are
            // injected.
            ChangeIndicatorSection = Mvx.IoCProvider.IoCConstruct<ChangeIndicatorSection>();
            LovedOneSection = Mvx.IoCProvider.IoCConstruct<LovedOneSection>();
            RetrieveDataCommand = new MvxAsyncCommand(RetrieveDataAsync);
            CategorySelectedCommand = new MvxAsyncCommand<CategoryItem>(OnCategorySelectedAsync);
            IntroCardSelected = new MvxAsyncCommand<IntroCard>(OnIntroCardSelectedAsync);

            Categories = new MvxObservableCollection<CategoryItem>();
            IntroCards = new MvxObservableCollection<IntroCard>();

            // Unsubscribed in ViewDestroy. The handler drops the change-indicator card once a
            // transmitter code exists.
            LucyContext.TransmitterCodeUpdated += OnTransmitterCodeUpdated;

            // The tokens are kept because MvvmCross messenger subscriptions end once their token
            // is no longer referenced. Family changes force a full refresh, product and
            // transmitter changes fetch only status, and to-do or diaper changes just show the
            // refresh button.
            MessengerTokens.Add(Messenger.Subscribe<NotificationReceivedMessage>(NotificationReceived));
            MessengerTokens.Add(Messenger.Subscribe<NewFamilyAssociatedMessage>(_ => RefreshNeeded()));
            MessengerTokens.Add(Messenger.Subscribe<IncontinenceProductChangedMessage>(_ => RefreshNeeded(RefreshTarget.Status)));
            MessengerTokens.Add(Messenger.Subscribe<TransmitterUpdatedMessage>(_ => RefreshNeeded(RefreshTarget.Status)));
            MessengerTokens.Add(Messenger.Subscribe<TimestampsFetchedMessage>(TimestampsFetched));
            MessengerTokens.Add(Messenger.Subscribe<ToDoCrudMessage>(_ => IsRefreshButtonVisible = true));
            MessengerTokens.Add(Messenger.Subscribe<DiaperChangeCrudMessage>(_ => IsRefreshButtonVisible = true));
            MessengerTokens.Add(Messenger.Subscribe<IntroCardsNotificationSettingsMessage>(async _ => await UpdateIntroCardsAsync()));
            MessengerTokens.Add(Messenger.Subscribe<RefreshHomePageMessage>(async (obj) => await RetrieveDataAsync()));
        }

        public MvxObservableCollection<CategoryItem> Categories { get; }

        public MvxAsyncCommand<CategoryItem> CategorySelectedCommand { get; }

        public ChangeIndicatorSection ChangeIndicatorSection { get; }

        /// <summary>
        /// These are computed from the collections, so code that changes Categories or IntroCards
        /// must raise them by name.
        /// </summary>
        public bool HasCategories => Categories.Any();

        public bool HasIntroCards => IntroCards.Any();

        public MvxObservableCollection<IntroCard> IntroCards { get; }

        public MvxAsyncCommand<IntroCard> IntroCardSelected { get; }

        public bool IsRefreshButtonVisible
        {
            get => _isRefreshButtonVisible;
            set => SetProperty(ref _isRefreshButtonVisible, value);
        }

        /// <summary>
        /// Any status other than NoTransmitter counts as registered. This property is re-raised
        /// after each successful status fetch.
        /// </summary>
        public bool IsTransmitterRegistered => ChangeIndicatorSection.CurrentTransmitterStatus != TransmitterStatus.NoTransmitter;

        public Localization.Home Localization { get; }

        public LovedOneSection LovedOneSection { get; }

        public MvxAsyncCommand RetrieveDataCommand { get; }

        public async Task OnIntroCardSelectedAsync(IntroCard introCard)
        {
            if (introCard == null)
            {
                return;
            }

            // Monthly report cards are handled here rather than by the card handler. The send is
            // refused when email is blocked; otherwise the user confirms, and a successful send
            // dismisses the card.
            if (introCard.Type == IntroCardType.MonthlyReport)
            {
                if ((await _userService.IsCommunicationTypeBlocked(CommunicationType.Email)).Value)
                {
                    await DialogService.ShowGenericAlert(DialogsLocalization.EmailLimitTitle, DialogsLocalization.EmailLimitDescription, DialogsLocalization.OK);
                    return;
                }

                // Names the previous month in the current culture: a run in March gives February,
                // and a run in January gives December.
                var monthName = DateTime.Today.AddMonths(-1).ToString("MMMM");
                var description = string.Format(LocalizationService.Localized.Insights.MonthlyReportDialogDescription, monthName);
                var result = await DialogService.ShowTwoOptionsAlert(LocalizationService.Localized.Insights.MonthlyReportDialogTitle, description, LocalizationService.Localized.Insights.MonthlyReportDialogSend, LocalizationService.Localized.Insights.MonthlyReportDialogCancel);

                if (result)
                {
                    // The offset is TimeSpan text such as "01:00:00" or "-05:00:00", and the
                    // culture is a name such as "en-US".
                    var request = new MonthlyReport()
                    {
                        TimezoneOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).ToString(),
                        CultureCode = CultureInfo.CurrentUICulture.Name
                    };

                    // A failed send leaves the card in place.
                    var success = await HandleRequestAsync(Task.Run(() => _diaperChangeService.SendMonthlyReportAsync(request)));

                    if (success)
                    {
                        OnIntroCardDismissed(introCard);
                    }
                }
            }
            else
            {
                await _introCardsHandler.OnIntroCardSelected(introCard);
            }
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            // Shows the cached loved one from the context. A fetched copy replaces it when
            // RetrieveLovedOne succeeds.
            LovedOneSection.Update(LucyContext.LovedOne);

            if (_mustRefreshStatus)
            {
                _mustRefreshStatus = false;
                // The returned task is not awaited, so the status fetch and its error handling
                // finish after this method returns.
                RetrieveTransmitterStatus(true);
            }

            if (!_notificationManager.IsRegistered)
            {
                var desiredTypes = NotificationHelper.GetDesiredNotificationTypes(_localSettings);
                // Registration is started without awaiting, so ViewAppearing does not wait for it.
                _notificationManager.RegisterAsync(desiredTypes);
            }

            // Re-reads the care advice count each time the tab appears. This does nothing if
            // categories have not been built yet.
            UpdateCareAdviceCount();
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // Paired with the constructor subscription, so the context no longer calls this view
            // model after it is destroyed.
            LucyContext.TransmitterCodeUpdated -= OnTransmitterCodeUpdated;
            base.ViewDestroy(viewFinishing);
        }

        protected override void ForceRefresh()
        {
            ChangeIndicatorSection.ResetCurrentState();
            base.ForceRefresh();
        }

        protected override async Task<bool> RetrieveDataAsync()
        {
            IsLoading = true;

            // Throttled calls still reset IsLoading and return false, the same result as a failed
            // load.
            if (_lastRefresh + TimeSpan.FromSeconds(MaximumRefreshFrequencyInSeconds) > DateTime.UtcNow)
            {
                IsLoading = false;
                return false;
            }

            // Status and loved one are fetched one after the other, each without its own error
            // handling, so at most one error is reported below.
            var transmitterStatusResponse = await RetrieveTransmitterStatus(false);
            var lovedOneResponse = await RetrieveLovedOne(handleError: false);

            _lastRefresh = DateTime.UtcNow;
            IsLoading = false;

            var requestSuccessful = transmitterStatusResponse.IsSuccessful && lovedOneResponse.IsSuccessful;

            // The history page is told to refresh whenever the button was showing, even if the
            // requests failed. The button itself is hidden only when both requests succeeded.
            if (IsRefreshButtonVisible)
            {
                _messenger.Publish(new RefreshHistoryPageMessage(this));
            }

            if (requestSuccessful)
            {
                IsRefreshButtonVisible = false;
            }

            // The status error takes precedence; a loved-one error is reported only when the
            // status request had none.
            await HandleRequestError(transmitterStatusResponse.Error ?? lovedOneResponse.Error);

            // Categories must be rebuilt before the intro cards, because the card handler is given
            // the Categories list. Both steps run even after a failed fetch.
            PrepareCategories();
            await UpdateIntroCardsAsync();

            return requestSuccessful;
        }

        /// <summary>
        /// Notification types not listed here are ignored.
        /// </summary>
        private void NotificationReceived(NotificationReceivedMessage message)
        {
            switch (message.NotificationType)
            {
                case NotificationType.ToDoCrud:
                    IsRefreshButtonVisible = true;
                    break;

                case NotificationType.CareTeamUpdate:
                    RefreshNeeded();
                    break;

                case NotificationType.WetnessScoreChanged:
                case NotificationType.HardwareConnectionChanged:
                case NotificationType.DiaperChanged:
                    RefreshNeeded(RefreshTarget.Status);
                    break;
            }
        }

        private Task OnCategorySelectedAsync(CategoryItem item)
        {
            switch (item.CategoryType)
            {
                case CategoryType.ToDo:
                    return NavigationService.Navigate<ToDoViewModel>();

                case CategoryType.CareTeam:
                    return NavigationService.Navigate<FamilyMembersViewModel>();

                case CategoryType.CareAdvice:
                    return NavigationService.Navigate<CareAdviceViewModel>();
            }

            // Category types without a destination do nothing.
            return Task.CompletedTask;
        }

        private void OnIntroCardDismissed(IntroCard introCard)
        {
            if (introCard == null)
            {
                return;
            }

            // The handler is told first, and then the card leaves the local list.
            _introCardsHandler.IntroCardDismissed(introCard);
            IntroCards.Remove(introCard);
            RaisePropertyChanged(nameof(HasIntroCards));
        }

        private void OnTransmitterCodeUpdated(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(LucyContext.TransmitterCode))
            {
                // The card is matched by Type and then cast. A card of that type that is not a
                // ChangeIndicatorIntroCard is left in place.
                var changeIndicatorIntroCard = IntroCards.FirstOrDefault(i => i.Type == IntroCardType.ChangeIndicator) as ChangeIndicatorIntroCard;

                if (changeIndicatorIntroCard != null)
                {
                    IntroCards.Remove(changeIndicatorIntroCard);
                    RaisePropertyChanged(nameof(HasIntroCards));
                }
            }
        }

        private void PrepareCategories()
        {
            // The to-do and care team subtitles are formatted with an empty argument; only care
            // advice gets a value, the current item count.
            var categories = new List<CategoryItem>() {
                new CategoryItem(CategoryType.ToDo, Localization.CategoryTitleToDo, string.Format(Localization.CategorySubtitleToDo, string.Empty)),
                new CategoryItem(CategoryType.CareTeam, Localization.CategoryTitleCareTeam, string.Format(Localization.CategorySubtitleCareTeam, string.Empty)),
                new CategoryItem(CategoryType.CareAdvice, Localization.CategoryTitleCareAdvice, string.Format(Localization.CategorySubtitleCareAdvice, _careAdviceService.GetItemsCount()))
            };

            // Replaces the whole list, so the earlier CategoryItem instances and any subtitle set
            // by UpdateCareAdviceCount are discarded.
            Categories.ReplaceWith(categories);

            RaisePropertyChanged(nameof(HasCategories));
        }

        /// <summary>
        /// Default forces a full refresh through ForceRefresh, while Status fetches only the
        /// transmitter status and reports its error. Because the method is async void, callers do
        /// not wait for it and get no exception back.
        /// </summary>
        private async void RefreshNeeded(RefreshTarget target = RefreshTarget.Default)
        {
            if (target == RefreshTarget.Status)
            {
                _mustRefreshStatus = true;
            }
            else
            {
                ForceRefresh();
                return;
            }

            // On the status path the flag was just set, so this guard passes and the flag is
            // cleared before the fetch.
            if (!_mustRefreshStatus)
            {
                return;
            }

            _mustRefreshStatus = false;
            await RetrieveTransmitterStatus(true);
        }

        private async Task<ResponseData> RetrieveLovedOne(bool handleError)
        {
            // On success, both the section and LucyContext get the new value; on failure, both
            // keep the old one.
            var lovedOneResult = await Task.Run(_lovedOneService.GetLovedOneAsync);

            if (lovedOneResult.IsSuccessful)
            {
                LovedOneSection.Update(lovedOneResult.Value);
                LucyContext.LovedOne = lovedOneResult.Value;
            }

            if (handleError)
            {
                await HandleRequestError(lovedOneResult.Error);
            }

            return lovedOneResult;
        }

        private async Task<ResponseData<StatusResult>> RetrieveTransmitterStatus(bool handleError)
        {
            // On success, this records the fetch time used by TimestampsFetched and copies the
            // status into LucyContext. A successful result with a null value clears both codes and
            // sets HasSelectedProduct to false.
            var statusResult = await Task.Run(_transmitterService.GetStatusAsync);

            if (statusResult.IsSuccessful)
            {
                _lastStatusFetch = DateTime.UtcNow;
                ChangeIndicatorSection.UpdateTransmitterStatus(statusResult.Value);
                LucyContext.GatewayCode = statusResult.Value?.GatewayProductCode;
                // The stored code includes the checksum added by TransmitterCodeHelper.
                LucyContext.TransmitterCode = TransmitterCodeHelper.GetTransmitterCodeWithChecksum(statusResult.Value?.TransmitterProductCode);
                LucyContext.HasSelectedProduct = statusResult.Value?.HasProduct ?? false;
                await RaisePropertyChanged(nameof(IsTransmitterRegistered));
            }

            if (handleError)
            {
                await HandleRequestError(statusResult.Error);
            }

            return statusResult;
        }

        /// <summary>
        /// A newer family association takes precedence and forces a full refresh; otherwise a newer
        /// transmitter update fetches only status. Example: last fetch 10:00, family 09:00 and
        /// transmitter 10:05 give a status-only refresh.
        /// </summary>
        private void TimestampsFetched(TimestampsFetchedMessage message)
        {
            if (message.Timestamps.NewFamilyGroupLastAssociated > _lastStatusFetch)
            {
                RefreshNeeded();
            }
            else if (message.Timestamps.TransmitterStatusLastUpdated > _lastStatusFetch)
            {
                RefreshNeeded(RefreshTarget.Status);
            }
        }

        private void UpdateCareAdviceCount()
        {
            // Before PrepareCategories has run, the list is empty and nothing changes.
            var careAdviceCategory = Categories.FirstOrDefault(c => c.CategoryType == CategoryType.CareAdvice);
            careAdviceCategory?.UpdateSubtitle(string.Format(Localization.CategorySubtitleCareAdvice, _careAdviceService.GetItemsCount()));
        }

        private async Task UpdateIntroCardsAsync()
        {
            // The card set depends on whether a transmitter is registered and on the current
            // categories.
            var updateIntroCardsResult = await _introCardsHandler.CreateAsync(IsTransmitterRegistered, Categories);

            // On failure, the current cards stay and the error is reported.
            if (!updateIntroCardsResult.IsSuccessful)
            {
                await HandleRequestError(updateIntroCardsResult.Error);
            }
            else
            {
                IntroCards.ReplaceWith(updateIntroCardsResult.Value);
                await RaisePropertyChanged(nameof(HasIntroCards));
            }
        }

        /// <summary>
        /// Selects between a full refresh and a status-only fetch in RefreshNeeded.
        /// </summary>
        private enum RefreshTarget
        {
            Default,
            Status
        }
    }
}
