/*
 * Validates sign-in credentials by reusing the email rules and requiring a non-null, non-empty
 * password, with both password checks reporting the same localized empty-password message.
 */
using FluentValidation;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Localization;

namespace Lucy.Core.Common.Validators
{
    public class CredentialsValidator : BaseValidator<Credentials>
    {
        public CredentialsValidator(ILocalizationService localizationService) : base(localizationService)
        {
            var passwordEmptyMessage = Localization.EmptyPassword;

            // Pulls in the email rules, so credentials also fail on a missing or malformed email.
            Include(new EmailValidator(localizationService));
            RuleFor(credentials => credentials.Password)
                .NotNull().WithMessage(passwordEmptyMessage)
                .NotEmpty().WithMessage(passwordEmptyMessage);
        }
    }
}
