/*
 * Builds the home screen's intro cards, records their dismissals and routes taps on them.
 * CreateAsync starts one retrieval per card type at the same time. Each retrieval returns a tuple
 * of an optional card and an optional error, and some also refresh the subtitles of the passed
 * category items. Every retrieval asks ShouldPresentIntroCard, which combines the per-type enable
 * flags and dismiss count and date kept in ILocalSettings with that card class's static
 * ShouldPresent. IntroCardDismissed writes those same settings, so it decides what the next
 * CreateAsync returns. OnItemDismissed is handed to each card as it is built, so it must be set
 * before CreateAsync.
 */
using Lucy.Core.CI.Models;
using Lucy.Core.CI.Services.LucyApi;
using Lucy.Core.CI.ViewModels;
using Lucy.Core.CI.ViewModels.UntrackedChanges;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Models.Presentation;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.Dialogs;
using Lucy.Core.Common.Services.LanguagePicker;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Common.Services.Misc;
using Lucy.Core.Common.Services.Storage;
using Lucy.Core.Common.Utilities;
using Lucy.Core.Common.ViewModels;
using Lucy.Core.Services.LucyApi;
using Lucy.Core.ViewModels.Family;
using Lucy.Core.ViewModels.Survey;
using Lucy.Core.ViewModels.ToDo;
using MvvmCross;
using MvvmCross.Navigation;
using Braritra.Shared.Localization;
using Braritra.Shared.Rest.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lucy.Core.ViewModels.Home.IntroCards
{
    public class IntroCardsHandler
    {
        private readonly IFamilyGroupService _familyGroupService;
        private readonly IToDoService _toDoService;
        private readonly IDiaperChangeService _diaperChangeService;
        private readonly ILocalSettings _localSettings;
        private readonly ILocalizationService _localizationService;
        private readonly ISecurityManager _securityManager;
        private readonly IMvxNavigationService _navigationService;
        private readonly ILearnMoreService _learnMoreService;
        private readonly IDialogService _dialogService;
        private readonly ILanguagePickerService _languagePickerService;
        private readonly IUserService _userService;
        /// <summary>
        /// Resolved from the MvvmCross IoC container when the handler is constructed, separately
        /// from the injected _localizationService. The survey path and the webshop, survey and news
        /// presence checks read this one.
        /// </summary>
        protected readonly ILocalizationService LocalizationService = Mvx.IoCProvider.Resolve<ILocalizationService>();

        public IntroCardsHandler(IFamilyGroupService familyGroupService, IToDoService toDoService, IDiaperChangeService diaperChangeService, ILocalSettings localSettings, ILocalizationService localizationService,
        ISecurityManager securityManager, IMvxNavigationService navigationService, ILearnMoreService learnMoreService, IDialogService dialogService,
        ILanguagePickerService languagePickerService, IUserService userService)
        {
            _familyGroupService = familyGroupService;
            _toDoService = toDoService;
            _diaperChangeService = diaperChangeService;
            _localSettings = localSettings;
            _localizationService = localizationService;
            _securityManager = securityManager;
            _navigationService = navigationService;
            _learnMoreService = learnMoreService;
            _dialogService = dialogService;
            _languagePickerService = languagePickerService;
            _userService = userService;
        }

        /// <summary>
        /// The delegate is passed by reference into each card's constructor, so assigning a new
        /// value later does not change cards that were already built.
        /// </summary>
        public Action<IntroCard> OnItemDismissed { get; set; }

        /// <summary>
        /// Task.WhenAll returns results in argument order, so the cards in Value keep the order of
        /// this list. A retrieval that throws rather than returning an error faults the whole call.
        /// </summary>
        public async Task<ResponseData<IList<IntroCard>>> CreateAsync(bool transmitterConnected, IList<CategoryItem> categoryItems)
        {
            var response = new ResponseData<IList<IntroCard>>();

            var results = await Task.WhenAll(RetrieveChangeIndicatorCard(transmitterConnected),
                                             RetrieveCareTeamCard(categoryItems),
                                             RetrieveTodosCard(categoryItems),
                                             RetrieveUntrackedChangesCard(),
                                             RetrieveMonthlyReportCard(),
                                             RetrieveWebshopCard(),
                                             RetrieveSurveyCardAsync(),
                                             RetrieveNewsCardAsync());

            // The first error in list order wins, and it fails the whole response even if other
            // cards were built. When no tuple has an error, FirstOrDefault yields the default
            // (null, null) tuple, so reading Item2 is still valid.
            Exception error = results.FirstOrDefault(r => r.Item2 != null).Item2;
            if (error != null)
            {
                response.Error = error;
                return response;
            }

            // Retrievals that decided not to show a card return a null card, and those are dropped
            // here.
            response.Value = results.Where(r => r.Item1 != null).Select(r => r.Item1).ToList();

            return response;
        }

        public void IntroCardDismissed(IntroCard introCard)
        {
            switch (introCard.Type)
            {
                case IntroCardType.CareTeam:
                    _localSettings.CareTeamIntroCardDismissDate = DateTime.Now;
                    // The count is read before it is incremented. Stored values 0 and 1 become 1
                    // and 2. On the third dismissal the stored value is 2, so the card is switched
                    // off for good and the count goes back to 0.
                    var count = _localSettings.CareTeamDismissCount;
                    if (count == 2)
                    {
                        _localSettings.CareTeamIntroCard = false;
                        _localSettings.CareTeamDismissCount = 0;
                        break;
                    }
                    _localSettings.CareTeamDismissCount = ++count;
                    break;
                case IntroCardType.ChangeIndicator:
                    _localSettings.ChangeIndicatorIntroCardDismissDate = DateTime.Now;
                    // The prefix increment reads the setting, adds one and writes it back. The
                    // assignment then writes the same value again, so the net effect is a single
                    // increment stored next to the new date.
                    _localSettings.ChangeIndicatorDismissCount = ++_localSettings.ChangeIndicatorDismissCount;
                    break;
                case IntroCardType.ToDo:
                    _localSettings.TodoIntroCardDismissDate = DateTime.Now;
                    break;
                case IntroCardType.UntrackedChanges:
                    _localSettings.UntrackedChangesIntroCardDismissDate = DateTime.Now;
                    break;
                case IntroCardType.MonthlyReport:
                    _localSettings.MonthlyReportIntroCardDismissDate = DateTime.Now;
                    break;
                case IntroCardType.Webshop:
                    _localSettings.WebshopIntroCardDismissCount = ++_localSettings.WebshopIntroCardDismissCount;
                    _localSettings.WebshopIntroCardDismissDate = DateTime.Now;
                    break;
                case IntroCardType.Survey:
                    _localSettings.SurveyIntroCardDismissDate = DateTime.Now;
                    var surveyCount = _localSettings.SurveyIntroCardDismissCount;
                    _localSettings.SurveyIntroCardDismissCount = ++surveyCount;
                    break;
                case IntroCardType.News:
                    _localSettings.NewsIntroCardDismissDate = DateTime.Now;
                    var newsCount = _localSettings.NewsIntroCardDismissCount;
                    _localSettings.NewsIntroCardDismissCount = ++newsCount;
                    break;
            }
        }

        /// <summary>
        /// MonthlyReport and any type not listed fall to the default case, so tapping them
        /// completes without doing anything.
        /// </summary>
        public Task OnIntroCardSelected(IntroCard introCard)
        {
            switch (introCard.Type)
            {
                case IntroCardType.CareTeam:
                    return _navigationService.Navigate<FamilyMembersViewModel>();
                case IntroCardType.ChangeIndicator:
                    return _learnMoreService.ShowLearnMore();
                case IntroCardType.ToDo:
                    return _navigationService.Navigate<ToDoViewModel>();
                case IntroCardType.UntrackedChanges:
                    return HandleUntrackedChange();
                case IntroCardType.Webshop:
                    return OpenWebshop();
                case IntroCardType.Survey:
                    return OpenSurveyAsync();
                case IntroCardType.News:
                    return OpenNewsAsync();
                default: return Task.CompletedTask;
            }
        }

        private async Task OpenSurveyAsync()
        {
            // Reads .Value of the blocked-email response directly. When email is blocked, an alert
            // is shown instead of the survey. If the dialog texts are not loaded, the method
            // returns without showing anything.
            if ((await _userService.IsCommunicationTypeBlocked(CommunicationType.Email)).Value)
            {
                var dialogsLocalization = LocalizationService.Localized?.Dialogs;
                if (dialogsLocalization == null) return;
                await _dialogService.ShowGenericAlert(dialogsLocalization.EmailLimitTitle, dialogsLocalization.EmailLimitDescription, dialogsLocalization.OK, null);
                return;
            }

            // The survey URL comes from the same "Email" key in the Help localization that
            // ShouldPresentIntroCard checks for the Survey card. A null or empty result stops
            // here.
            var url = await _languagePickerService.GetValueForKey("Email", false, LocalizationService.Localized?.Help);

            if (string.IsNullOrEmpty(url)) return;
            await _navigationService.Navigate<SurveyViewModel, string>(url);
        }

        private async Task OpenWebshop()
        {
            var introCardLocales = _localizationService.Localized.IntroCards;
            var url = await _languagePickerService.GetValueForKey("WebshopLink", true, introCardLocales);
            // A null URL skips opening the browser. OpenNewsAsync follows the same pattern with
            // the "NewsLink" key.
            if (url != null) await BrowserHelper.TryOpenBrowser(url);
        }

        private async Task OpenNewsAsync()
        {
            var introCardLocales = _localizationService.Localized.IntroCards;
            var url = await _languagePickerService.GetValueForKey("NewsLink", true, introCardLocales);
            if (url != null) await BrowserHelper.TryOpenBrowser(url);
        }

        private async Task HandleUntrackedChange()
        {
            // Opens the untracked-changes screen and waits for it to return a DiaperChange. Null
            // means none was returned, and nothing is tracked.
            var untrackedChange = await _navigationService.Navigate<UntrackedChangesViewModel, DiaperChange>();
            if (untrackedChange == null) return;

            // The picked change is passed as both the payload and the original payload.
            await TrackChange(untrackedChange, untrackedChange);
        }

        private async Task TrackChange(DiaperChange payload = null, DiaperChange originalPayload = null)
        {
            // Null is handled for both the result and its CloseType, and either one counts as
            // Cancel, which does nothing.
            ModalResult result = await _navigationService.Navigate<TrackChangeViewModel, ModalParameter<DiaperChange>, ModalResult>(new ModalParameter<DiaperChange>(payload, originalPayload, false));

            switch (result?.CloseType ?? ModalCloseType.Cancel)
            {
                case ModalCloseType.Success:
                    _dialogService.ShowBanner(result?.Message);
                    break;
                case ModalCloseType.Undo:
                    // Undo reopens the track-change modal with the payloads carried by the result.
                    // Because this recurses through TrackChange, each further Undo can offer
                    // another snackbar.
                    _dialogService.ShowUndoSnackbar(result?.Message, async () =>
                    {
                        await TrackChange(result?.Payload as DiaperChange, result?.OriginalPayload as DiaperChange);
                    });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The check runs synchronously and is wrapped in a completed task so it fits the
        /// Task.WhenAll list. No card is built while a transmitter is connected.
        /// </summary>
        private Task<(IntroCard introCard, Exception)> RetrieveChangeIndicatorCard(bool transmitterConnected)
        {
            (IntroCard introCard, Exception) response = (null, null);
            if (transmitterConnected || !ShouldPresentIntroCard(IntroCardType.ChangeIndicator)) return Task.FromResult(response);
            response.introCard = new ChangeIndicatorIntroCard(OnItemDismissed).SetupForDismissTime(_localSettings.ChangeIndicatorDismissCount, _localSettings.ChangeIndicatorIntroCardDismissDate);

            return Task.FromResult(response);
        }

        private async Task<(IntroCard introCard, Exception)> RetrieveCareTeamCard(IList<CategoryItem> categoryItems)
        {
            // Task.Run moves the call off the calling thread. A failed response passes its error
            // up, which makes CreateAsync fail as a whole.
            var response = await Task.Run(_familyGroupService.GetFamilyAsync);
            if (!response.IsSuccessful)
                return (null, response.Error);

            // The care-team subtitle is refreshed even when no card is shown. It uses 0 when the
            // family or its member list is null.
            categoryItems?.FirstOrDefault(c => c.CategoryType == CategoryType.CareTeam)?.UpdateSubtitle(string.Format(_localizationService.Localized.Home.CategorySubtitleCareTeam, response.Value?.FamilyMembers?.Count ?? 0));

            // A card appears only when at least one family member exists, besides the dismiss
            // rules.
            if (!ShouldPresentIntroCard(IntroCardType.CareTeam) || response.Value is null || !(response.Value.FamilyMembers?.Count > 0))
                return (null, null);

            // Falls back to "Unknown" when the signed-in user's display name is not available.
            var familyCareIntroCard = new CareTeamIntroCard(OnItemDismissed).SetupForDismissTime(_localSettings.CareTeamDismissCount, _localSettings.CareTeamIntroCardDismissDate, _securityManager.User?.Profile?.DisplayName ?? "Unknown");
            return (familyCareIntroCard, null);
        }

        private async Task<(IntroCard introCard, Exception)> RetrieveTodosCard(IList<CategoryItem> categoryItems)
        {
            var response = await Task.Run(_toDoService.GetToDoCardAsync);

            if (!response.IsSuccessful)
                return (null, response.Error);

            // Example: with 2 to-dos due today and 1 overdue, the subtitle shows 3 and the card is
            // built with (2, 1). A null list counts as 0 for both.
            var todosTodayCount = response.Value?.Count(TodoHelper.IsToday) ?? 0;
            var todosOverdueCount = response.Value?.Count(TodoHelper.IsOverdue) ?? 0;

            categoryItems?.FirstOrDefault(c => c.CategoryType == CategoryType.ToDo)
                ?.UpdateSubtitle(string.Format(_localizationService.Localized.Home.CategorySubtitleToDo, todosTodayCount + todosOverdueCount));

            // The card is skipped when nothing is due today or overdue.
            if (!ShouldPresentIntroCard(IntroCardType.ToDo) || (todosTodayCount == 0 && todosOverdueCount == 0)) return (null, null);
            ToDoIntroCard toDoIntroCard = new ToDoIntroCard(OnItemDismissed).SetupForToDos(todosTodayCount, todosOverdueCount);

            return (toDoIntroCard, null);
        }

        private async Task<(IntroCard introCard, Exception)> RetrieveUntrackedChangesCard()
        {
            var response = await Task.Run(() => _diaperChangeService.GetRecentChangesAsync());
            if (!response.IsSuccessful)
                return (null, response.Error);
            // The card carries the number of recent changes and is skipped when there are none.
            if (response.Value.Count == 0 || !ShouldPresentIntroCard(IntroCardType.UntrackedChanges))
                return (null, null);

            UntrackChangesIntroCard introCard = new UntrackChangesIntroCard(OnItemDismissed, response.Value.Count);

            return (introCard, null);
        }

        private async Task<(IntroCard introCard, Exception)> RetrieveMonthlyReportCard()
        {
            // Only response.Value is read here. The card is offered only once a diaper change has
            // been registered.
            var response = await Task.Run(() => _diaperChangeService.HasDiaperChangeBeenRegisteredAsync());
            if (!response.Value) return (null, null);

            if (!ShouldPresentIntroCard(IntroCardType.MonthlyReport)) return (null, null);
            MonthlyReportIntroCard monthlyReportIntroCard = new MonthlyReportIntroCard(OnItemDismissed);
            return (monthlyReportIntroCard, null);
        }

        /// <summary>
        /// Contains no await, so it completes synchronously. Its country and dismiss checks all
        /// happen inside ShouldPresentIntroCard.
        /// </summary>
        private async Task<(IntroCard introCard, Exception)> RetrieveWebshopCard()
        {
            if (!ShouldPresentIntroCard(IntroCardType.Webshop)) return (null, null);

            WebshopIntroCard webshopIntroCard = new WebshopIntroCard(OnItemDismissed).SetupForDismissTime(_localSettings.WebshopIntroCardDismissCount, _localSettings.WebshopIntroCardDismissDate);
            return (webshopIntroCard, null);
        }

        private async Task<(IntroCard introCard, Exception)> RetrieveSurveyCardAsync()
        {
            // On the first load the dismiss date is set to now and stored. This way the .Value
            // reads here and in ShouldPresentIntroCard always have a date, and later loads keep
            // that first time.
            if (_localSettings.SurveyIntroCardDismissDate is null)
                _localSettings.SurveyIntroCardDismissDate = DateTime.Now;

            if (!ShouldPresentIntroCard(IntroCardType.Survey)) return (null, null);

            SurveyIntroCard surveyIntroCard = new SurveyIntroCard(OnItemDismissed).SetupForDismissTime(_localSettings.SurveyIntroCardDismissCount, _localSettings.SurveyIntroCardDismissDate.Value);
            return (surveyIntroCard, null);
        }

        private async Task<(IntroCard introCard, Exception)> RetrieveNewsCardAsync()
        {
            // Set the same way as the survey date, so the .Value read below always has a date.
            if (_localSettings.NewsIntroCardDismissDate is null)
                _localSettings.NewsIntroCardDismissDate = DateTime.Now;

            if (!ShouldPresentIntroCard(IntroCardType.News)) return (null, null);

            NewsIntroCard newsIntroCard = new NewsIntroCard(OnItemDismissed).SetupForDismissTime(_localSettings.NewsIntroCardDismissCount, _localSettings.NewsIntroCardDismissDate.Value);
            return (newsIntroCard, null);
        }

        /// <summary>
        /// Each type's static ShouldPresent is gated first. Webshop, Survey and News check that the
        /// user's country has a link or address. Then each type checks its enable flag in local
        /// settings.
        /// </summary>
        private bool ShouldPresentIntroCard(IntroCardType type)
        {
            switch (type)
            {
                case IntroCardType.CareTeam:
                    if (!_localSettings.CareTeamIntroCard)
                        return false;
                    return CareTeamIntroCard.ShouldPresent(_localSettings.CareTeamDismissCount, _localSettings.CareTeamIntroCardDismissDate);
                case IntroCardType.ChangeIndicator:
                    if (!_localSettings.ChangeIndicatorIntroCard)
                        return false;
                    return ChangeIndicatorIntroCard.ShouldPresent(_localSettings.ChangeIndicatorDismissCount, _localSettings.ChangeIndicatorIntroCardDismissDate);
                case IntroCardType.ToDo:
                    if (!_localSettings.TodoIntroCard)
                        return false;
                    return ToDoIntroCard.ShouldPresent(_localSettings.TodoIntroCardDismissDate);
                case IntroCardType.UntrackedChanges:
                    if (!_localSettings.UntrackedChangesIntroCard)
                        return false;
                    return UntrackChangesIntroCard.ShouldPresent(_localSettings.UntrackedChangesIntroCardDismissDate);
                case IntroCardType.MonthlyReport:
                    if (!_localSettings.MonthlyReportIntroCard)
                        return false;
                    return MonthlyReportIntroCard.ShouldPresent(_localSettings.MonthlyReportIntroCardDismissDate);
                case IntroCardType.Webshop:
                    if (!_languagePickerService.KeyHasValueForUserCountry("WebshopLink", LocalizationService.Localized.IntroCards))
                        return false;
                    if (!_localSettings.WebshopIntroCard)
                        return false;
                    return WebshopIntroCard.ShouldPresent(_localSettings.WebshopIntroCardDismissCount, _localSettings.WebshopIntroCardDismissDate);
                case IntroCardType.Survey:
                    // Survey uses the email-specific lookup on the Help localization instead of
                    // the IntroCards one used by Webshop and News.
                    if (!_languagePickerService.KeyHasEmailValueForUserCountry("Email", LocalizationService.Localized.Help))
                        return false;
                    if (!_localSettings.SurveyIntroCard)
                        return false;
                    return SurveyIntroCard.ShouldPresent(_localSettings.SurveyIntroCardDismissCount, _localSettings.SurveyIntroCardDismissDate.Value);
                case IntroCardType.News:
                    if (!_languagePickerService.KeyHasValueForUserCountry("NewsLink", LocalizationService.Localized.IntroCards))
                        return false;
                    if (!_localSettings.NewsIntroCard)
                        return false;
                    return NewsIntroCard.ShouldPresent(_localSettings.NewsIntroCardDismissCount, _localSettings.NewsIntroCardDismissDate);
            }

            // Any type not listed above is always allowed.
            return true;
        }
    }
}
