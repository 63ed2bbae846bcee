/*
 * Backs the support email form. The navigation parameter is kept as a country code, the user fills
 * in Title and Comment, and the send command submits all three to the support service. Before
 * sending, the user service is asked whether email communication is blocked. If it is, a limit
 * alert is shown and nothing is sent. A successful send shows a confirmation dialog and then
 * closes the screen, while any other result leaves the form open with its text.
 */
using System.Threading.Tasks;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Services.LucyApi;
using MvvmCross.Commands;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.LucyApi;

namespace Lucy.Core.ViewModels.Help
{
    public class EmailSupportViewModel : BaseViewModel<string>
    {
        private readonly ISupportService _supportService;
        private readonly IUserService _userService;

        private string _countryCode;
        private string _title;
        private string _comment;

        public EmailSupportViewModel(ISupportService supportService, IUserService userService)
        {
            _supportService = supportService;
            _userService = userService;
            Localization = LocalizationService.Localized.EmailSupport;
            // Sending is enabled only while both Title and Comment are non-empty, and the property
            // setters re-evaluate this whenever either one changes.
            SendEmailCommand = new MvxAsyncCommand(OnSendEmailAsync, () => !string.IsNullOrEmpty(Title) && !string.IsNullOrEmpty(Comment));
            BackCommand = new MvxAsyncCommand(OnBackAsync);
        }

        private Task OnBackAsync()
        {
            return NavigationService.Close(this);
        }

        private async Task OnSendEmailAsync()
        {
            var isCommunicationTypeBlocked = await _userService.IsCommunicationTypeBlocked(CommunicationType.Email);
            if (isCommunicationTypeBlocked.Value)
            {
                await DialogService.ShowGenericAlert(
                    DialogsLocalization.EmailLimitTitle,
                    DialogsLocalization.EmailLimitDescription,
                    DialogsLocalization.OK);
            
                return;
            }
            
            var success = await HandleRequestAsync<ResponseData>(_supportService.SendSupportEmailAsync(Title, Comment, _countryCode));
            if (success == true)
            {
                await DialogService.ShowAlert(Localization.DialogTitle,
                    Localization.DialogDescription,
                    Localization.DialogButtonText,
                    false,
                    false);

                // Closing runs only after the awaited alert call completes.
                await NavigationService.Close(this);
            }
        }

        public Common.Services.Localization.Localization.EmailSupport Localization { get; }

        public int MaxCommentLength => 1024;

        public int MaxTitleLength => 256;

        public string Title
        {
            get => _title;
            set
            {
                // SetProperty reports true only when the value actually changed, so CanExecute is
                // re-raised only on real edits.
                if (SetProperty(ref _title, value))
                {
                    SendEmailCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public string Comment
        {
            get => _comment;
            set
            {
                if (SetProperty(ref _comment, value))
                {
                    SendEmailCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public MvxAsyncCommand SendEmailCommand { get; }

        public MvxAsyncCommand BackCommand { get; }

        /// <summary>
        /// Stores the navigation parameter as the country code that is later sent with the email.
        /// </summary>
        public override void Prepare(string parameter)
        {
            _countryCode = parameter;
        }
    }
}
