/*
 * Sign-in screen built on BaseSignInViewModel. The base performs the sign-in and hands the outcome
 * to SignInResultHandler as an exception, where null means success. Success enters the app through
 * Gatekeeper. An unreachable service, invalid credentials and other errors each get their own
 * response. The commands open the password reset flow, start account creation at country
 * selection, or close the screen.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Braritra.Shared.Localization;
using Braritra.Shared.Rest.Exceptions;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.Dialogs;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Common.ViewModels.SignIn;
using Lucy.Core.ViewModels.NewAccount.CountrySelection;
using Lucy.Core.ViewModels.ResetPassword;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using Xamarin.Essentials;
using LocalizationModels = Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Models;

namespace Lucy.Core.ViewModels.SignIn
{
    public class SignInViewModel : BaseSignInViewModel
    {
        public SignInViewModel(ISecurityManager securityManager, IUserService userService)
            : base(securityManager, userService)
        {
            Localization = LocalizationService.Localized.SignIn;
            Back = new MvxAsyncCommand(OnBack);
            ForgotPassword = new MvxAsyncCommand(OnForgotPassword);
            CreateAccountCommand = new MvxAsyncCommand(OnCreateAccount);
        }

        /// <summary>
        /// Hides the base Localization with the SignIn type. The getter casts base.Localization,
        /// which works because the constructor stores a SignIn instance there.
        /// </summary>
        public new LocalizationModels.Localization.SignIn Localization { get => (LocalizationModels.Localization.SignIn)base.Localization; set => base.Localization = value; }

        /// <summary>
        /// A null exception means the sign-in succeeded. The type checks come first, and `is` is
        /// false for null, so success always reaches the Gatekeeper branch.
        /// </summary>
        protected override async Task SignInResultHandler(Exception exception)
        {
            if (exception is ServiceUnreachableException)
            {
                await DialogService.ShowNetworkProblemsAlert();
            }
            else if (exception is InvalidCredentialException)
            {
                await HandleInvalidCredential();
            }
            else if (exception == null)
            {
                var profileResponse = await Gatekeeper.EnterAsync();

                await HandleRequestError(profileResponse?.Error);
            }
            else
            {
                // Any exception not matched above is shown as an alert through the shared error
                // handler.
                await HandleRequestError(exception, ErrorAction.Alert);
            }
        }

        protected override bool ShouldCheckForNewAccount => true;

        public MvxAsyncCommand ForgotPassword { get; }

        public MvxAsyncCommand CreateAccountCommand { get; }

        public MvxAsyncCommand Back { get; }

        /// <summary>
        /// A new, empty Username is passed, so the reset screen opens with no e-mail filled in.
        /// </summary>
        private Task OnForgotPassword() =>
            NavigationService.Navigate<ResetPasswordViewModel, Username>(new Username());

        private async Task OnCreateAccount()
        {
            await NavigationService.Navigate<CountrySelectionViewModel>();
        }

        private async Task OnBack()
        {
            await NavigationService.Close(this);
        }
    }
}
