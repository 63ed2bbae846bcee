/*
 * Offers the instructions-for-use document in two ways: opening it in an external browser, or
 * having the user service email it to the user. Both paths resolve the document URL through the
 * language picker's Url key. The email path first checks whether the device-instructions email
 * type is blocked, and if so shows the email limit alert instead of sending.
 */
using System;
using System.Threading.Tasks;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.LanguagePicker;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Common.Utilities;
using Lucy.Core.Common.ViewModels.Base;
using MvvmCross.Commands;
using Xamarin.Essentials;

namespace Lucy.Core.ViewModels.Help
{
    public class InstructionsViewModel : BaseViewModel
    {
        private static readonly DateTime UpdatedDate = new DateTime(2021, 01, 01);
        private readonly IUserService _userService;
        private readonly ILanguagePickerService _languagePickerService;

        public InstructionsViewModel(IUserService userService, ILanguagePickerService languagePickerService)
        {
            _userService = userService;
            _languagePickerService = languagePickerService;
            Localization = LocalizationService.Localized.InstructionsForUse;
            DownloadCommand = new MvxAsyncCommand(OnDownloadAsync);
            SendToEmailCommand = new MvxAsyncCommand(OnSendEmailAsync);
            BackCommand = new MvxAsyncCommand(() => NavigationService.Close(this));
        }

        public Localization.InstructionsForUse Localization { get; }

        /// <summary>
        /// The d specifier formats the fixed UpdatedDate with the current culture's short date
        /// pattern.
        /// </summary>
        public string UpdatedText => $"{Localization.Updated}: {UpdatedDate:d}";

        public MvxAsyncCommand DownloadCommand { get; }

        public MvxAsyncCommand SendToEmailCommand { get; }

        public MvxAsyncCommand BackCommand { get; }

        private async Task OnSendEmailAsync()
        {
            var isCommunicationBlocked = (await _userService.IsCommunicationTypeBlocked(CommunicationType.DeviceInstrucionsEmail)).Value;

            if (isCommunicationBlocked)
            {
                await DialogService.ShowGenericAlert(DialogsLocalization.EmailLimitTitle, DialogsLocalization.EmailLimitDescription, DialogsLocalization.OK);
                return;
            }

            var url = await GetInstructionsUrl();

            // With no URL, no request is sent and no message is shown.
            if (url == null)
            {
                return;
            }

            // The confirmation alert appears only when HandleRequestAsync reports success for the
            // send request.
            if (await HandleRequestAsync(_userService.SendInstructionsToEmail(url)))
            {
                await DialogService.ShowAlert(Localization.EmailSentModalTitle,
                    Localization.EmailSentModalDescription,
                    DialogsLocalization.OK);
            }
        }

        /// <summary>
        /// Awaits the URL lookup, then opens it outside the app and passes no callback.
        /// </summary>
        private async Task OnDownloadAsync()
        {
            await BrowserHelper.TryOpenBrowser(await GetInstructionsUrl(), null, BrowserLaunchMode.External);
        }

        private async Task<string> GetInstructionsUrl() => await _languagePickerService.GetValueForKey("Url", true, Localization);
    }
}
