/*
 * Sets up the shared verification-code screen for creating an account. It supplies the new-account
 * localized strings, opens NewPasswordViewModel as the next screen, and sets the NewAccount flag
 * to true.
 */
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.ViewModels.Base;
using System;

namespace Lucy.Core.ViewModels.NewAccount
{
    public class NewAccountCodeViewModel : BaseVerificationCodeViewModel
    {
        public NewAccountCodeViewModel(IUserService userService) : base(userService)
        {
        }

        public override Lucy.Core.Common.Services.Localization.Localization.VerificationCode Localization
            => LocalizationService.Localized.NewAccountCode;
        protected override Type TargetViewModelType => typeof(NewPasswordViewModel);
        protected override bool NewAccount => true;
    }
}
