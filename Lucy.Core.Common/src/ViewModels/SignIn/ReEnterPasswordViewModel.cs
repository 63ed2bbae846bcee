/*
 * Asks a signed-in user to enter their password again, with the email taken from the current
 * identity. It turns the base class's sign-in outcome into navigation: success closes the screen,
 * and invalid credentials mark the fields. An unreachable service offers a retry-or-offline
 * choice, and any other error goes to the general request-error handling.
 */
using System.Threading.Tasks;
using Braritra.Shared.Rest.Exceptions;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.LucyApi;
using static Lucy.Core.Common.Services.Localization.Localization;
using MvvmCross.Commands;

namespace Lucy.Core.Common.ViewModels.SignIn
{
	public class ReEnterPasswordViewModel : BaseSignInViewModel
	{
		public ReEnterPasswordViewModel(IUserService userService, ISecurityManager securityManager) : base(securityManager, userService)
		{
			Localization = LocalizationService.Localized.ReEnterPassword;
			LogOut = new MvxCommand(OnLogout);

			// Setting Email runs the setter's validation and can-execute refresh; it falls back to
			// empty when no user is signed in.
			Email = securityManager.User?.Identity.Email ?? string.Empty;
		}

		public new ReEnterPassword Localization
		{
			// The base property holds the ReEnterPassword instance set in the constructor, so the
			// cast holds unless another type is stored.
			get => (ReEnterPassword)base.Localization;
			set => base.Localization = value;
		}

		public MvxCommand LogOut { get; }

		void OnLogout()
		{
			Gatekeeper.ExitAsync();
		}

		protected override async Task SignInResultHandler(System.Exception exception)
		{
			if (exception == null)
			{
				await NavigationService.Close(this);
			}
			else switch (exception)
				{
					case InvalidCredentialException _:
						await HandleInvalidCredential();
						break;
					case ServiceUnreachableException _:
						var confirmed = await DialogService.ShowTwoOptionsAlert(DialogsLocalization.GeneralErrorTitle,
						                                                        Localization.ReEnterPasswordFailedDescription,
						                                                        DialogsLocalization.TryAgain,
						                                                        DialogsLocalization.WorkOffline);
						// When the alert returns true the screen stays open for another attempt;
						// otherwise it closes and the user continues offline.
						if (confirmed)
						{
							return;
						}
						await NavigationService.Close(this);
						break;
					default:
						await HandleRequestError(exception);
						break;
				}
		}

		protected override bool ShouldCheckForNewAccount => false;
	}
}
