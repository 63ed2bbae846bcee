/*
 * Drives the change-password form: three fields whose setters revalidate and refresh the save
 * button, a save flow that calls the user service, and a back action that disposes that service
 * and closes the screen. Client-side validation checks only the new password and its confirmation.
 * The current password is judged by the server, and a false result is shown as an error on that
 * field. A successful change shows a confirmation and then reuses the back action to close.
 */
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Braritra.Shared.Localization;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Validators;
using MvvmCross.Commands;
using Lucy.Core.Common.ViewModels.Base;

namespace Lucy.Core.ViewModels.Menu.MyAccount
{
    public class ChangePasswordViewModel : BaseViewModel
    {
        private readonly IUserService _userService;

        public ChangePasswordViewModel(IUserService userService)
        {
            _userService = userService;
            Localization = LocalizationService.Localized.ChangePassword;

            // Save stays disabled until all three fields are non-empty; each field's setter raises
            // CanExecuteChanged so the button follows typing.
            SaveCommand = new MvxAsyncCommand(OnSave, () => !string.IsNullOrEmpty(CurrentPassword) && !string.IsNullOrEmpty(NewPassword) && !string.IsNullOrEmpty(PasswordConfirmation));
            BackCommand = new MvxAsyncCommand(OnBack);
            PasswordRulesCommand = new MvxAsyncCommand(OnPasswordRules);
        }

        private Task OnPasswordRules()
        {
            return DialogService.ShowPasswordRulesDialog();
        }

        private async Task OnBack()
        {
            // The user service is disposed on every exit through here, including after a
            // successful save, before the screen closes.
            _userService.Dispose();
            await NavigationService.Close(this);
        }

        /// <summary>
        /// A constant the view can bind; nothing in this class enforces it.
        /// </summary>
        public int PasswordLength => 256;

        private string _currentPassword;
        public string CurrentPassword
        {
            get => _currentPassword;
            set
            {
                if (SetProperty(ref _currentPassword, value))
                {
                    Validate();
                    RaisePropertyChanged(nameof(PasswordConfirmationEnabled));
                    SaveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private string _newPassword;
        public string NewPassword
        {
            get => _newPassword;
            set
            {
                if (SetProperty(ref _newPassword, value))
                {
                    Validate();
                    RaisePropertyChanged(nameof(PasswordConfirmationEnabled));
                    SaveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private string _passwordConfirmation;
        public string PasswordConfirmation
        {
            get => _passwordConfirmation;
            set
            {
                if (SetProperty(ref _passwordConfirmation, value))
                {
                    Validate();
                    SaveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// The confirmation field is enabled only once a new password has been typed.
        /// </summary>
        public bool PasswordConfirmationEnabled => !string.IsNullOrEmpty(NewPassword);

        private string _currentPasswordErrorMessage;
        public string CurrentPasswordErrorMessage
        {
            get => _currentPasswordErrorMessage;
            set => SetProperty(ref _currentPasswordErrorMessage, value);
        }

        private string _passwordErrorMessage;
        public string PasswordErrorMessage
        {
            get => _passwordErrorMessage;
            set => SetProperty(ref _passwordErrorMessage, value);
        }

        private string _passwordConfirmationErrorMessage;
        public string PasswordConfirmationErrorMessage
        {
            get => _passwordConfirmationErrorMessage;
            set => SetProperty(ref _passwordConfirmationErrorMessage, value);
        }

        public Localization.ChangePassword Localization { get; }
        public MvxAsyncCommand SaveCommand { get; }
        public MvxAsyncCommand BackCommand { get; }
        public MvxAsyncCommand PasswordRulesCommand { get; }

        private async Task OnSave()
        {
            ActivateValidation();

            // A failing validation stops the save before any request is made.
            if (!Validate())
            {
                return;
            }

            // HandleRequestAsync is used only as a success flag, so the lambda captures the
            // service's own response into result.
            ResponseData<bool> result = null;

            var changePasswordResult = await HandleRequestAsync(Task.Run(async () => result = await _userService.ChangePassword(CurrentPassword, NewPassword)),
                ErrorAction.Alert);

            // A failed request returns early; error reporting is left to HandleRequestAsync with
            // ErrorAction.Alert.
            if (!changePasswordResult)
            {
                return;
            }

            // The request can succeed while the service answers false; that case is treated as a
            // wrong current password.
            if (result.Value)
            {
                AnalyticsHelper.TrackEvent("Password changed");

                await DialogService.ShowAlert(Localization.ConfirmationDialogTitle,
                    Localization.ConfirmationDialogDescription, DialogsLocalization.OK);
                await OnBack();
            }
            else
            {
                // The error goes on the current password field, which the client-side validator
                // doesn't check.
                CurrentPasswordErrorMessage = Localization.CurrentPasswordFailedError;
                await DialogService.ShowAlert(DialogsLocalization.GeneralErrorTitle,
                    Localization.CurrentPasswordFailedDialog, DialogsLocalization.TryAgain);
            }
        }

        protected override bool ValidateCore()
        {
            // Clearing all three messages first means any field without an error in this pass
            // shows none. The current-password message set after a rejected save is cleared by the
            // next edit to any field.
            PasswordErrorMessage = null;
            PasswordConfirmationErrorMessage = null;
            CurrentPasswordErrorMessage = null;

            var validator = new PasswordsValidator(LocalizationService, Localization);
            var passwords = new Passwords(NewPassword, PasswordConfirmation);

            var result = validator.Validate(passwords);

            if (result.IsValid)
            {
                return true;
            }

            // The outcome is valid only if both field messages come back empty, so an error the
            // helpers map to neither field doesn't block saving.
            PasswordErrorMessage = result.GetPasswordErrorMessage();
            PasswordConfirmationErrorMessage = result.GetPasswordConfirmationErrorMessage();

            return string.IsNullOrEmpty(PasswordErrorMessage) && string.IsNullOrEmpty(PasswordConfirmationErrorMessage);
        }
    }
}
