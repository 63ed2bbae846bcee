/*
 * Asks for the e-mail address to reset and requests a verification code for it. Prepare seeds the
 * field from the incoming Username. SendVerificationCode then trims and validates the address,
 * stops early if e-mail sending is blocked, and asks IUserService for the code. On success it
 * writes the address back into that same Username and passes it on to ResetPasswordCodeViewModel.
 * A Forbidden response gets its own reset-limit alert; any other failure goes to the shared error
 * handler.
 */
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Models.ValidationInterfaces;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Common.Validators;
using Lucy.Core.Common.ViewModels.Base;
using MvvmCross.Commands;
using System.Linq;
using System.Threading.Tasks;
using LocalizationModels = Lucy.Core.Common.Services.Localization;
using Localization = Braritra.Shared.Localization;
using Braritra.Shared.Rest.Exceptions;

namespace Lucy.Core.ViewModels.ResetPassword
{
    public class ResetPasswordViewModel : BaseViewModel<Username>, IHasEmail
    {
        private readonly IUserService _userService;

        private Username _username;
        private string _email;
        private string _emailErrorMessage;

        public ResetPasswordViewModel(IUserService userService)
        {
            _userService = userService;
            Localization = LocalizationService.Localized.ResetPassword;

            // The command stays disabled while Email is null or empty. The Email setter re-raises
            // this check whenever the value changes.
            SendVerificationCode = new MvxAsyncCommand(OnSendVerificationCodeAsync, () => !string.IsNullOrEmpty(Email));
            Back = new MvxAsyncCommand(OnBackAsync);
        }

        public override void Prepare(Username parameter)
        {
            _username = parameter ?? new Username();

            Email = _username.Email;
        }

        private async Task OnSendVerificationCodeAsync()
        {
            var localization = LocalizationService.Localized.ResetPasswordCode;
            // Trimming before validation means an address typed with stray spaces is both checked
            // and sent without them.
            Email = Email?.Trim();
            ActivateValidation();
            if (!Validate())
            {
                return;
            }

            IsLoading = true;

            // E-mail sending is checked first. When it is blocked, the loading state is cleared
            // before the alert and no code request is made.
            var status = await _userService.IsCommunicationTypeBlocked(CommunicationType.Email);

            if (status.Value)
            {
                IsLoading = false;
                await DialogService.ShowGenericAlert(DialogsLocalization.EmailLimitTitle, DialogsLocalization.EmailLimitDescription, DialogsLocalization.OK);
                return;
            }
             
            // The first argument is null, so only the e-mail address identifies the account.
            var response = await _userService.SendVerificationCodeAsync(null, Email);

            IsLoading = false;

            if (!response.IsSuccessful)
            {
                // A ForbiddenException is read as the reset limit being reached and gets its own
                // dialog. Every other error goes to HandleRequestError.
                if (response.Error is ForbiddenException)
                {
                    await DialogService.ShowAlert(localization.PasswordResetLimitTitle, localization.PasswordResetLimitDescription, DialogsLocalization.OK);
                }
                else
                {
                    await HandleRequestError(response.Error);
                }
            }
            else
            {
                await DialogService.ShowAlert(localization.NewCodeSentDialogTitle, localization.NewCodeSentDialogDescription, DialogsLocalization.OK);

                // The trimmed address is stored on the shared Username only after a successful
                // send, so the next screen receives the address the code was actually sent to.
                _username.Email = Email;

                await NavigationService.Navigate<ResetPasswordCodeViewModel, Username>(_username);
            }
        }

        private Task OnBackAsync() => NavigationService.Close(this);

        public string Email
        {
            get => _email;
            set
            {
                // SetProperty returns false when the value is unchanged. In that case the command
                // state and validation are left alone.
                if (SetProperty(ref _email, value))
                {
                    SendVerificationCode.RaiseCanExecuteChanged();
                    Validate();
                }
            }
        }

        public string EmailErrorMessage
        {
            get => _emailErrorMessage;
            set => SetProperty(ref _emailErrorMessage, value);
        }

        /// <summary>
        /// Runs EmailValidator against this object through IHasEmail. The old message is cleared
        /// first, so a valid address leaves no stale error. On failure only the first error's
        /// message is shown.
        /// </summary>
        protected override bool ValidateCore()
        {
            EmailErrorMessage = null;

            var emailValidationResult = new EmailValidator(LocalizationService).Validate(this);
            if (emailValidationResult.IsValid)
            {
                return true;
            }

            EmailErrorMessage = emailValidationResult.Errors.FirstOrDefault()?.ErrorMessage;

            return false;
        }

        public MvxAsyncCommand SendVerificationCode { get; }

        public MvxAsyncCommand Back { get; }

        public LocalizationModels.Localization.ResetPassword Localization { get; }
    }
}
