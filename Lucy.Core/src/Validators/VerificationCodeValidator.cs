/*
 * Validates a verification code: it must be present, not blank, made only of digits, and exactly
 * six characters long.
 */
using FluentValidation;
using Lucy.Core.Common.Models.ValidationInterfaces;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Validators;

namespace Lucy.Core.Validators
{
    public class VerificationCodeValidator : BaseValidator<IHasVerificationCode>
    {
        public VerificationCodeValidator(ILocalizationService localizationService) : base(localizationService)
        {
            var emptyText = Localization.EmptyVerificationCode;

            // Example: "12a456" fails Matches with OnlyDigits, "12345" fails only Length, and
            // "123456" passes every rule.
            RuleFor(sender => sender.Code)
                .NotNull()
                .WithMessage(emptyText)
                .NotEmpty()
                .WithMessage(emptyText)
                .Matches(@"^\d+$")
                .WithMessage(Localization.OnlyDigits)
                .Length(6)
                .WithMessage(Localization.VerificationCodeLength);
        }
    }
}
