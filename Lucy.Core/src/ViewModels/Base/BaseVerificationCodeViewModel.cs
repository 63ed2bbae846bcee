/*
 * Provides an abstract base for screens where the user enters an emailed verification code.
 * Subclasses supply the localization, the view model to open on success, and the NewAccount flag
 * sent to the server. Prepare stores the Username that every request uses. VerifyCode validates
 * the code, calls the user service and branches on the result. Success stores the code and
 * navigates on, a wrong code shows an error, and an expired code shows an alert and then resends.
 * A conflicting account offers to continue elsewhere. SendNewCode first checks whether email
 * sending is blocked.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation.Results;
using MvvmCross.Commands;
using Braritra.Shared.Localization;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Models.ValidationInterfaces;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Validators;
using Lucy.Core.ViewModels.NewAccount.CountrySelection;
using Lucy.Core.ViewModels.ResetPassword;
using Localization = Lucy.Core.Common.Services.Localization.Localization;

namespace Lucy.Core.ViewModels.Base
{
	public abstract class BaseVerificationCodeViewModel : BaseViewModel<Username>, IHasVerificationCode
	{
		private readonly IUserService _userService;
		private Username _username;
		private string _codeErrorMessage;
		private string _code;

		public abstract Localization.VerificationCode Localization { get; }

		protected abstract Type TargetViewModelType { get; }

		protected abstract bool NewAccount { get; }

		public int VerificationCodeMaxLength => 6;

		public BaseVerificationCodeViewModel(IUserService userService)
		{
			_userService = userService;
			// VerifyCode stays disabled while Code is null or empty, and the Code setter re-raises
			// CanExecuteChanged.
			VerifyCode = new MvxAsyncCommand(OnVerifyCodeAsync, () => !string.IsNullOrEmpty(Code));
			SendNewCode = new MvxAsyncCommand(OnSendNewCodeAsync);
			Back = new MvxAsyncCommand(OnBackAsync);
		}

		public override void Prepare(Username parameter)
		{
			_username = parameter;
		}

		private Task OnBackAsync()
		{
			return NavigationService.Close(this);
		}

		private async Task OnSendNewCodeAsync()
		{
			// Without a Username from Prepare there is no address to send to, so the screen shows
			// a toast and closes itself.
			if (_username == null)
			{
				DialogService.ShowActionFailedToast();
				await NavigationService.Close(this);
				return;
			}
			IsLoading = true;
			// If the service reports email as blocked, the limit alert is shown instead of sending
			// another code.
			if ((await _userService.IsCommunicationTypeBlocked(CommunicationType.Email)).Value)
			{
				IsLoading = false;
				await DialogService.ShowGenericAlert(DialogsLocalization.EmailLimitTitle, DialogsLocalization.EmailLimitDescription, DialogsLocalization.OK);
			}
			else
			{
				var responseData = await _userService.SendVerificationCodeAsync(_username.Name, _username.Email);
				IsLoading = false;
				var resetPasswordCodeLocalization = LocalizationService.Localized.ResetPasswordCode;
				if (responseData.IsSuccessful)
				{
					await DialogService.ShowAlert(Localization.NewCodeSentDialogTitle, Localization.NewCodeSentDialogDescription, DialogsLocalization.OK);
				}
				else if (responseData.Error is Braritra.Shared.Rest.Exceptions.ForbiddenException)
				{
					await DialogService.ShowAlert(resetPasswordCodeLocalization.PasswordResetLimitTitle, resetPasswordCodeLocalization.PasswordResetLimitDescription, DialogsLocalization.OK);
				}
				else
				{
					await HandleRequestError(responseData.Error, ErrorAction.Toast);
				}
			}
		}

		private async Task OnVerifyCodeAsync()
		{
			// Validation is activated and run before any request. A failing code returns without
			// calling the service and leaves CodeErrorMessage set by ValidateCore.
			ActivateValidation();
			if (!Validate())
			{
				return;
			}
			VerifyCodeResult? result = null;
			// The result is captured from inside the task, so it can be read only after
			// HandleRequestAsync reports success. A result value not matched below produces no
			// action.
			Task<Braritra.Shared.Rest.Models.ResponseData<VerifyCodeResult>> verifyCodeTask = Task.Run(async delegate
			{
				var responseData = await _userService.VerifyCodeAsync(_username.Email, Code, NewAccount);
				result = responseData.Value;
				return responseData;
			});
			if (await HandleRequestAsync(verifyCodeTask, ErrorAction.Alert))
			{
				VerifyCodeResult verifyCodeResult = result.GetValueOrDefault();
				if (verifyCodeResult == VerifyCodeResult.Success)
				{
					// The verified code travels on the same Username object to the target view
					// model.
					_username.VerificationCode = Code;
					await NavigationService.Navigate(TargetViewModelType, _username);
				}
				else if (verifyCodeResult == VerifyCodeResult.WrongCode)
				{
					CodeErrorMessage = Localization.WrongCode;
				}
				else if (verifyCodeResult == VerifyCodeResult.NewCodeRequired)
				{
					await HandleNewCodeRequiredAsync();
				}
				else if (verifyCodeResult == VerifyCodeResult.WrongAccount)
				{
					await HandleWrongAccountAsync();
				}
			}
		}

		protected override bool ValidateCore()
		{
			// The message is cleared first so a passing code leaves no stale error. On failure,
			// only the first validator error is shown.
			CodeErrorMessage = null;
			ValidationResult validationResult = new VerificationCodeValidator(LocalizationService).Validate(this);
			if (validationResult.IsValid)
			{
				return true;
			}
			CodeErrorMessage = validationResult.Errors.FirstOrDefault()?.ErrorMessage;
			return false;
		}

		public string CodeErrorMessage
		{
			get => _codeErrorMessage;
			set => SetProperty(ref _codeErrorMessage, value);
		}

		public string Code
		{
			get => _code;
			set
			{
				// Validation and the command refresh run only when the value actually changes.
				if (SetProperty(ref _code, value))
				{
					Validate();
					VerifyCode.RaiseCanExecuteChanged();
				}
			}
		}

		public MvxAsyncCommand VerifyCode { get; }

		public MvxAsyncCommand SendNewCode { get; }

		public MvxAsyncCommand Back { get; }

		private async Task HandleWrongAccountAsync()
		{
			var title = DialogsLocalization.GeneralErrorTitle;
			var description = Localization.AccountConflictDialogDescription;
			var buttonTitle = Localization.AccountConflictButtonTitle;
			// Navigation happens only if the user confirms the alert. New-account flows go to
			// password reset, and other flows go to country selection.
			if (await DialogService.ShowAlert(title, description, buttonTitle, true))
			{
				if (NewAccount)
				{
					await NavigationService.Navigate<ResetPasswordViewModel, Username>(_username);
				}
				else
				{
					await NavigationService.Navigate<CountrySelectionViewModel, Username>(_username);
				}
			}
		}

		private async Task HandleNewCodeRequiredAsync()
		{
			var title = DialogsLocalization.GeneralErrorTitle;
			var description = Localization.NewCodeRequired;
			var buttonTitle = Localization.RequestNewCode;
			await DialogService.ShowAlert(title, description, buttonTitle);
			// The resend goes through the same path as the SendNewCode command, including the
			// missing-username and blocked-email checks.
			await OnSendNewCodeAsync();
		}
	}
}
