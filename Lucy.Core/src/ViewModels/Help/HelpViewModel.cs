/*
 * Builds the Help screen as four titled sections of tappable items and sends each tap to that
 * item's own action. The sections are produced in Initialize, after the base initialization, by a
 * lazy iterator. The support and about sections ask the language picker service whether the user's
 * country has phone and email values. They add or drop items to match, and adjust each item's
 * placement so the first and last positions in a section stay marked. Handlers either navigate to
 * another view model, open the phone dialer or browser, or check with the user service before
 * opening the survey.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Lucy.Core.CI.ViewModels.Help;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services;
using Lucy.Core.Common.Services.LanguagePicker;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Common.Services.Misc;
using Lucy.Core.Common.Utilities;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Common.ViewModels.Help;
using Lucy.Core.ViewModels.Help.QandA;
using Lucy.Core.ViewModels.Survey;
using MvvmCross.Commands;
using Xamarin.Essentials;

namespace Lucy.Core.ViewModels.Help
{
    public class HelpViewModel : BaseViewModel
    {
        private readonly ITroubleshootNavigationService _troubleshootNavigationService;
        private readonly ISecurityManager _securityManager;
        private readonly ILearnMoreService _learnMoreService;
        private readonly ILanguagePickerService _languagePickerService;
        private readonly IUserService _userService;
        private readonly IPhoneAppService _phoneAppService;

        public HelpViewModel(
            ITroubleshootNavigationService troubleshootNavigationService,
            ISecurityManager securityManager,
            ILearnMoreService learnMoreService,
            ILanguagePickerService languagePickerService,
            IUserService userService,
            IPhoneAppService phoneAppService
            )
        {
            _troubleshootNavigationService = troubleshootNavigationService;
            _securityManager = securityManager;
            _learnMoreService = learnMoreService;
            _languagePickerService = languagePickerService;
            _userService = userService;
            _phoneAppService = phoneAppService;
            Localization = LocalizationService.Localized.Help;
            // Both commands are created once here. SelectItemCommand does no work itself: it
            // executes the tapped item's ItemTapCommand, so each HelpItem carries its own handler.
            SelectItemCommand = new MvxAsyncCommand<HelpItem>(OnItemClick);
            CloseCommand = new MvxAsyncCommand(OnBack);
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Sections stays null until this runs. The ObservableCollection constructor enumerates
            // GetSections, so the country checks in the support and about sections happen here,
            // once per initialization.
            Sections = new ObservableCollection<HelpSection>(GetSections());
        }

        public Localization.Help Localization { get; }

        public ObservableCollection<HelpSection> Sections { get; private set; }

        public MvxAsyncCommand<HelpItem> SelectItemCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        private static Task OnItemClick(HelpItem item)
        {
            return item.ItemTapCommand.ExecuteAsync();
        }

        private Task OnBack() => NavigationService.Close(this);

        /// <summary>
        /// Yields sections in display order. The first two are fixed three-item sections marked
        /// First, Middle, Last; the last two depend on country data.
        /// </summary>
        private IEnumerable<HelpSection> GetSections()
        {
            yield return new HelpSection(Localization.Section1,
                new HelpItem("faq_item", Localization.FAQ, OnQuestionsAnswers, ItemPlacement.First),
                new HelpItem("how_to_use_item", Localization.HowToUseApp, OnHowToUse, ItemPlacement.Middle),
                new HelpItem("troubleshoot_item", Localization.Troubleshoot, OnTroubleshoot, ItemPlacement.Last));
            yield return new HelpSection(Localization.Section2,
                new HelpItem("learn_more_item", Localization.LearnMore, _learnMoreService.ShowLearnMore, ItemPlacement.First),
                new HelpItem("setup_item", Localization.SetupChangeIndicator, OnSetupChangeIndicator, ItemPlacement.Middle),
                new HelpItem("instructions_item", Localization.InstructionsForUse, OnInstructions, ItemPlacement.Last));
            yield return PrepareSupportSection();
            yield return PrepareAboutSection();
        }

        /// <summary>
        /// The email item is always added; the call item is added only when a phone number value
        /// exists for the user's country. Example: without a number the section holds one email
        /// item marked FirstAndLast; with a number it holds email (First) then call (Last, with
        /// OpenDial detail).
        /// </summary>
        private HelpSection PrepareSupportSection()
        {
            var hasValidNumber = _languagePickerService.KeyHasValueForUserCountry("PhoneNumber", Localization);

            var items = new List<HelpItem>();
            var callItemPlacement = ItemPlacement.Last;
            var emailItemPlacement = hasValidNumber ? ItemPlacement.First : ItemPlacement.FirstAndLast;

            items.Add(new HelpItem("email_item", Localization.EmailSupport, OnSendEmail, emailItemPlacement));
            if (hasValidNumber)
            {
                items.Add(new HelpItem("call_item", Localization.CallSupport, OnCallNumber, callItemPlacement, ItemDetail.OpenDial));
            }

            return new HelpSection(Localization.Section3, items.ToArray());
        }

        /// <summary>
        /// Same pattern as the support section. The about item is always present and is
        /// FirstAndLast when no email value exists for the country. Otherwise it becomes First and
        /// the feedback survey item is appended as Last.
        /// </summary>
        private HelpSection PrepareAboutSection()
        {
            var hasEmail = _languagePickerService.KeyHasEmailValueForUserCountry("Email", Localization);

            var items = new List<HelpItem>();
            items.Add(new HelpItem("about_app_item", Localization.About, async () => await NavigationService.Navigate<AboutViewModel>(), hasEmail ? ItemPlacement.First : ItemPlacement.FirstAndLast));

            if (hasEmail)
            {
                items.Add(new HelpItem("survey_item", Localization.LeaveFeedback, OnOpenSurveyAsync, ItemPlacement.Last, ItemDetail.OpenMail));
            }

            return new HelpSection(Localization.About, items.ToArray());
        }

        /// <summary>
        /// Any exception from the number lookup or from opening the dialer is logged as a warning
        /// and shown as the general error alert, so the command does not fault.
        /// </summary>
        private async Task OnCallNumber()
        {
            try
            {
                var number = await GetPhoneNumber();
                _phoneAppService.OpenDialerWithNumber(number);
            }
            catch (System.Exception exc)
            {
                LogService.Warn(exc, "Phone dialer exception");
                await DialogService.ShowGeneralErrorAlert();
            }
        }

        private async Task<string> GetPhoneNumber()
        {
            return await _languagePickerService.GetValueForKey("PhoneNumber", false, Localization);
        }

        /// <summary>
        /// Reads the country-specific Email value. When that value is null and the key has more
        /// than one language, nothing is opened. Otherwise a null value falls back to the localized
        /// Email string. The value is then handed to BrowserHelper along with a callback that
        /// navigates to EmailSupportViewModel with the same string.
        /// </summary>
        private async Task OnSendEmail()
        {
            var countryCodeOrEmailUrl = await _languagePickerService.GetValueForKey("Email", false, Localization);
            var hasMultipleLanguages = _languagePickerService.KeyHasMultipleLanguages("Email", Localization);

            if (countryCodeOrEmailUrl == null && hasMultipleLanguages)
            {
                return;
            }

            countryCodeOrEmailUrl = countryCodeOrEmailUrl ?? Localization.Email;

            BrowserHelper.TryOpenBrowser(countryCodeOrEmailUrl,
                async content => await NavigationService.Navigate<EmailSupportViewModel, string>(countryCodeOrEmailUrl),
                BrowserLaunchMode.External);
        }

        /// <summary>
        /// A blocked SurveyEmail communication type ends the flow with the email limit alert.
        /// Otherwise the Email value is read again, this time through
        /// LocalizationService.Localized?.Help rather than the stored Localization. A null or empty
        /// result ends silently; only a non-empty value is passed to SurveyViewModel.
        /// </summary>
        private async Task OnOpenSurveyAsync()
        {
            var isCommunicationBlocked = (await _userService.IsCommunicationTypeBlocked(CommunicationType.SurveyEmail)).Value;

            if (isCommunicationBlocked)
            {
                await DialogService.ShowGenericAlert(DialogsLocalization.EmailLimitTitle, DialogsLocalization.EmailLimitDescription,
                    DialogsLocalization.OK);

                return;
            }

            var url = await _languagePickerService.GetValueForKey("Email", false, LocalizationService.Localized?.Help);

            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            await NavigationService.Navigate<SurveyViewModel, string>(url);
        }

        /// <summary>
        /// These handlers return the navigation task directly so the item command awaits it.
        /// </summary>
        private Task OnQuestionsAnswers() => NavigationService.Navigate<QuestionsAnswersViewModel>();

        private Task OnHowToUse() => NavigationService.Navigate<HowToUseViewModel>();

        private Task OnSetupChangeIndicator() => NavigationService.Navigate<SetupChangeIndicatorViewModel>();

        private Task OnInstructions() => NavigationService.Navigate<InstructionsViewModel>();

        private Task OnTroubleshoot() => _troubleshootNavigationService.NavigateToTroubleshoot();
    }
}
