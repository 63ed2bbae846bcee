/*
 * Sets the new password at the end of the reset flow. ContinueCore sends the Username's e-mail and
 * verification code together with the entered password to IUserService. OnContinueSuccess then
 * enters the app through Gatekeeper and reports any error from that step.
 */
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Common.ViewModels.Base;
using System;
using System.Threading.Tasks;
using LocalizationModels = Lucy.Core.Common.Services.Localization;
using Localization = Braritra.Shared.Localization;
using Braritra.Shared.Rest.Models;

namespace Lucy.Core.ViewModels.ResetPassword
{
    public class SetNewPasswordViewModel : BasePasswordViewModel<LocalizationModels.Localization.SetNewPassword>
    {
        private readonly IUserService _userService;

        public SetNewPasswordViewModel(IUserService userService)
        {
            _userService = userService;
            Localization = LocalizationService.Localized.SetNewPassword;
        }

        protected override async Task<ResponseData<AuthenticationResult>> ContinueCore()
        {
            // The service call runs on the thread pool. Username and Password come from
            // BasePasswordViewModel.
            return await Task.Run(() => _userService.SetNewPasswordAsync(Username.Email, Username.VerificationCode, Password));
        }

        protected override async Task OnContinueSuccess()
        {
            var profileResponse = await Gatekeeper.EnterAsync();

            IsLoading = false;

            // profileResponse may be null, which passes a null error to HandleRequestError.
            await HandleRequestError(profileResponse?.Error);
        }
    }
}
