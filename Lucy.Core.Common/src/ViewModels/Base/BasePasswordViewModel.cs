/*
 * Shared logic for screens where the user sets a password and its confirmation for a username
 * passed in on navigation. Typing into either field revalidates through PasswordsValidator and
 * refreshes the Continue command. Continue turns validation on, runs the subclass's ContinueCore
 * request and, when it returns an authentication result, logs in through SecurityManager,
 * validates the profile and calls OnContinueSuccess. A successful response with no result is
 * treated as an expired session and navigates back to the new-account screen.
 */
using System;
using System.Threading.Tasks;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.LucyApi;
using static Lucy.Core.Common.Services.Localization.Localization;
using Lucy.Core.Common.Utilities;
using Lucy.Core.Common.Validators;
using MvvmCross;
using MvvmCross.Commands;

namespace Lucy.Core.Common.ViewModels.Base
{
    public abstract class BasePasswordViewModel<TLocalization> : BaseViewModel<Username>
        where TLocalization : BaseNewPassword
    {
        private string _password;
        private string _passwordConfirmation;
        private string _passwordErrorMessage;
        private string _passwordConfirmationErrorMessage;

        /// <summary>
        /// Performs the subclass's request; a successful response whose Value is null is handled as
        /// an expired session.
        /// </summary>
        protected abstract Task<ResponseData<AuthenticationResult>> ContinueCore();

        /// <summary>
        /// Runs only after login and profile validation have both succeeded.
        /// </summary>
        protected abstract Task OnContinueSuccess();

        protected readonly IUserService UserService = Mvx.IoCProvider.Resolve<IUserService>();
        protected readonly ISecurityManager SecurityManager = Mvx.IoCProvider.Resolve<ISecurityManager>();

        protected BasePasswordViewModel()
        {
            // Continue is enabled only when both fields are non-empty, and the property setters
            // raise CanExecuteChanged so this is re-evaluated.
            Continue = new MvxAsyncCommand(OnContinueAsync, CanExecuteContinueCommand);
            Back = new MvxAsyncCommand(OnBack);
            ShowPasswordRules = new MvxAsyncCommand(OnShowPasswordRules);
        }

        protected virtual bool CanExecuteContinueCommand()
        {
            return !string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(PasswordConfirmation);
        }

        protected Username Username { get; private set; }

        /// <summary>
        /// Stores the navigation parameter, whose Email is used as the user name for login.
        /// </summary>
        public override void Prepare(Username parameter)
        {
            Username = parameter;
        }

        /// <summary>
        /// Set by subclasses; it supplies the length and complexity texts to PasswordsValidator, so
        /// it must be assigned before Continue is first executed.
        /// </summary>
        public TLocalization Localization { get; protected set; }

        public MvxAsyncCommand Back { get; }

        public MvxAsyncCommand ShowPasswordRules { get; }

        public MvxAsyncCommand Continue { get; }

        public string Password
        {
            get { return _password; }
            set
            {
                // Validate reports errors only after Continue has activated validation, and before
                // that it leaves the messages untouched.
                if (SetProperty(ref _password, value))
                {
                    Validate();
                    RaisePropertyChanged(nameof(PasswordConfirmationEnabled));
                    Continue.RaiseCanExecuteChanged();
                }
            }
        }

        public string PasswordConfirmation
        {
            get { return _passwordConfirmation; }
            set
            {
                if (SetProperty(ref _passwordConfirmation, value))
                {
                    Validate();
                    Continue.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// The confirmation field is enabled only once a password has been typed.
        /// </summary>
        public bool PasswordConfirmationEnabled => !string.IsNullOrEmpty(Password);

        public string PasswordErrorMessage
        {
            get => _passwordErrorMessage;
            set => SetProperty(ref _passwordErrorMessage, value);
        }

        public string PasswordConfirmationErrorMessage
        {
            get => _passwordConfirmationErrorMessage;
            set => SetProperty(ref _passwordConfirmationErrorMessage, value);
        }

        private async Task OnBack()
        {
            await NavigationService.Close(this);
        }

        private async Task OnShowPasswordRules()
        {
            await DialogService.ShowPasswordRulesDialog();
        }

        private async Task OnContinueAsync()
        {
            // Switches validation on so this check and later edits show errors, and returns early
            // while either message remains.
            ActivateValidation();

            if (!Validate())
                return;

            // The request runs off the UI thread. result is captured inside the lambda because
            // HandleRequestAsync only reports success, and on failure it shows an alert and
            // returns false, so result is non-null past this point.
            ResponseData<AuthenticationResult> result = null;
            if (!await HandleRequestAsync(Task.Run(async () =>
            {
                result = await ContinueCore();
                return result;
            }), ErrorAction.Alert))
                return;

            if (result.Value != null)
            {
                await LoginAsync(result.Value, Username.Email);
            }
            else
            {
                await DialogService.ShowSessionExpiredAlert();
                // Returns to the INewAccountViewModel screen in the navigation stack.
                await NavigationService.PopTo(typeof(INewAccountViewModel));
            }
        }

        private async Task LoginAsync(AuthenticationResult result, string userName)
        {
            // IsLoading is cleared only on failure; on success it stays true.
            IsLoading = true;
            try
            {
                // Login, profile validation and the success hook run in that order, and an
                // exception from any step skips the rest: ServiceUnreachableException shows a
                // network alert, and anything else shows a general error alert.
                await Task.Run(() => SecurityManager.LoginAsync(result, userName));
                await Task.Run(() => UserService.ValidateProfileAsync());
                await OnContinueSuccess();
            }
            catch (Braritra.Shared.Rest.Exceptions.ServiceUnreachableException exception)
            {
                IsLoading = false;
                LogService.Info(exception, "Log in failed");
                await DialogService.ShowNetworkProblemsAlert();
            }
            catch (Exception exception)
            {
                IsLoading = false;
                LogService.Info(exception, "Log in failed");
                await DialogService.ShowGeneralErrorAlert();
            }
        }

        /// <summary>
        /// Clears both messages, validates the current pair and lets the result extensions choose
        /// what to show. For example "abcdefgH1" lacks only a symbol, so with a matching
        /// confirmation both messages stay null and this returns true even though the validator's
        /// IsValid is false.
        /// </summary>
        protected override bool ValidateCore()
        {
            PasswordErrorMessage = null;
            PasswordConfirmationErrorMessage = null;

            var newPasswordValidator = new PasswordsValidator(LocalizationService, Localization);
            var passwords = new Passwords(Password, PasswordConfirmation);
            var result = newPasswordValidator.Validate(passwords);

            if (result.IsValid)
                return true;


            PasswordErrorMessage = result.GetPasswordErrorMessage();
            PasswordConfirmationErrorMessage = result.GetPasswordConfirmationErrorMessage();

            return string.IsNullOrEmpty(PasswordErrorMessage) && string.IsNullOrEmpty(PasswordConfirmationErrorMessage);
        }
    }
}
