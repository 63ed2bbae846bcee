/*
 * Supplies the reset-password settings for the shared verification-code screen: its text, which
 * screen follows a valid code, and that no new account is being created.
 */
using System;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.ViewModels.Base;
using Lucy.Core.Common.Services.Localization;
using Braritra.Shared.Localization;

namespace Lucy.Core.ViewModels.ResetPassword
{
    public class ResetPasswordCodeViewModel : BaseVerificationCodeViewModel
    {
        public ResetPasswordCodeViewModel(IUserService userService) : base(userService)
        {
        }

        public override Localization.VerificationCode Localization => LocalizationService.Localized.ResetPasswordCode;

        /// <summary>
        /// After the code step succeeds, the flow goes on to SetNewPasswordViewModel, where the new
        /// password is chosen.
        /// </summary>
        protected override Type TargetViewModelType => typeof(SetNewPasswordViewModel);

        protected override bool NewAccount => false;
    }
}
