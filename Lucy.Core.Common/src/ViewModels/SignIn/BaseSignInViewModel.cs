/*
 * Base sign-in form. Email and Password are bound fields, and every change rechecks whether SignIn
 * can run and revalidates. OnSignIn validates, logs in, then validates the user profile, and
 * passes any failure to the subclass's SignInResultHandler. Success is passed to the handler as a
 * null exception. ValidateCore turns credential-validator errors into per-field messages.
 */
using System;
using System.Threading.Tasks;

using Braritra.Shared.Logging;
using Braritra.Shared.Rest.Models;

using FluentValidation.Results;

using Lucy.Core.Common.Models;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.LucyApi;
using static Lucy.Core.Common.Services.Localization.Localization;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Common.Validators;

using MvvmCross.Commands;

namespace Lucy.Core.Common.ViewModels.SignIn
{
	public abstract class BaseSignInViewModel : BaseViewModel
	{
		readonly ISecurityManager _securityManager;

		readonly IUserService _userService;

		string _emailErrorMessage;
		bool _emailHasError;
		string _passwordErrorMessage;
		string _email;
		string _password;

		protected BaseSignInViewModel(ISecurityManager securityManager, IUserService userService)
		{
			// Sign-in is enabled only when both fields are non-empty; the Email and Password
			// setters raise CanExecuteChanged to recheck this.
			SignIn = new MvxAsyncCommand(OnSignIn, () => !string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(Password));
			_securityManager = securityManager;
			_userService = userService;
		}

		protected abstract Task SignInResultHandler(Exception exception);

		protected abstract bool ShouldCheckForNewAccount { get; }

		public MvxAsyncCommand SignIn { get; }

		public virtual async Task OnSignIn()
		{
			// Validation is activated before the first check, so field errors appear only once a
			// sign-in has been tried.
			ActivateValidation();
			if (!Validate())
			{
				return;
			}
			IsLoading = true;

			Exception signInException = null;
			try
			{
				await _securityManager.LoginAsync(Email, Password);

				var validationResult = await _userService.ValidateProfileAsync();

				// A failed profile check is handled like a thrown exception: its error goes to the
				// same handler.
				if (!validationResult.IsSuccessful)
				{
					signInException = validationResult.Error;
					IsLoading = false;
				}
			}
			catch (Exception e)
			{
				signInException = e;
				// IsLoading is cleared only on failure; on success it stays true until
				// ViewDisappeared.
				IsLoading = false;
			}

			if (signInException != null)
			{
				LogService.Info(signInException, "Sign in failed");
			}

			// The handler runs on every path after validation passes, with null meaning success.
			await SignInResultHandler(signInException);
		}

		public override void ViewDisappeared()
		{
			// Clearing the fields goes through their setters, so this also revalidates and
			// disables SignIn.
			Email = string.Empty;
			Password = string.Empty;
			base.ViewDisappeared();
			IsLoading = false;
		}

		public BaseSignIn Localization { get; protected set; }

		protected override bool ValidateCore()
		{
			// Old messages are cleared first, so a field that is now valid shows no stale error.
			PasswordErrorMessage = null;
			EmailErrorMessage = null;
			EmailHasError = false;

			var model = new Credentials(Email, Password);
			var validator = new CredentialsValidator(LocalizationService);
			ValidationResult validationResult = validator.Validate(model);

			if (validationResult.IsValid)
			{
				return true;
			}

			foreach (var error in validationResult.Errors)
			{
				// If a property has several errors, the last one wins; errors for other properties
				// are ignored.
				switch (error.PropertyName)
				{
					case nameof(Credentials.Password):
						PasswordErrorMessage = error.ErrorMessage;
						break;
					case nameof(Credentials.Email):
						EmailErrorMessage = error.ErrorMessage;
						break;
					default:
						continue;
				}
			}

			return false;
		}

		protected async Task HandleInvalidCredential()
		{
			// Marks the email field as having an error and shows the failure message under the
			// password.
			EmailHasError = true;
			PasswordErrorMessage = Localization.SignInFailedError;
			_ = DialogsLocalization.GeneralErrorTitle;
			_ = Localization.SignInFailedDialog;
			_ = DialogsLocalization.TryAgain;
		}

		public string EmailErrorMessage
		{
			get => _emailErrorMessage;
			set => SetProperty(ref _emailErrorMessage, value);
		}

		public bool EmailHasError
		{
			get => _emailHasError;
			set => SetProperty(ref _emailHasError, value);
		}

		public string PasswordErrorMessage
		{
			get => _passwordErrorMessage;
			set => SetProperty(ref _passwordErrorMessage, value);
		}

		public string Email
		{
			get => _email;
			set
			{
				// Follow-up work runs only when the value actually changes.
				if (SetProperty(ref _email, value))
				{
					SignIn.RaiseCanExecuteChanged();
					Validate();
				}
			}
		}

		public string Password
		{
			get => _password;
			set
			{
				if (SetProperty(ref _password, value))
				{
					SignIn.RaiseCanExecuteChanged();
					Validate();
				}
			}
		}
	}
}
