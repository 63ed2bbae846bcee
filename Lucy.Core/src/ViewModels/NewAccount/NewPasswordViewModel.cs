/*
 * Final account-creation step: the base password view model supplies the flow, and this class adds
 * the account-creation request and the step that follows success. ContinueCore sends the chosen
 * password with the email, name, verification code and country gathered earlier.
 */
using System.Threading.Tasks;
using Lucy.Core.Common.Services.LucyApi;
using MvvmCross.Commands;
using Braritra.Shared.Localization;
using Lucy.Core.Common.Services.Localization;
using System;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Common.Models;
using Lucy.Core.Models;
using Lucy.Core.CI;
using Lucy.Core.CI.Services;

namespace Lucy.Core.ViewModels.NewAccount
{
    public class NewPasswordViewModel : BasePasswordViewModel<Localization.BaseNewPassword>
    {
        private readonly LucyContext _lucyContext;

        public NewPasswordViewModel(LucyContext lucyContext)
        {
            _lucyContext = lucyContext;
            Localization = LocalizationService.Localized.NewPassword;
        }

        protected override async Task<ResponseData<AuthenticationResult>> ContinueCore()
        {
            return await Task.Run(() => UserService.CreateAccountAsync(Username.Email, Password, Username.Name, Username.VerificationCode, Username.Country));
        }

        protected override async Task OnContinueSuccess()
        {
            IsLoading = false;
            // IsNewAccount is set before EnterAsync, so whatever runs during entry can see it.
            _lucyContext.IsNewAccount = true;
            await Gatekeeper.EnterAsync();
        }
    }
}
