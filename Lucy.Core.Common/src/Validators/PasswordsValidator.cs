/*
 * Validates a new password and its confirmation, tagging each password failure with a Length or
 * Complexity error code. Cascade mode is Continue, so every check on a field runs and one value
 * can collect several failures; ValidationResultExtensions reads the codes to decide whether a
 * password message is shown.
 */
using FluentValidation;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Localization;
using static Lucy.Core.Common.Services.Localization.Localization;

namespace Lucy.Core.Common.Validators
{
    public class PasswordsValidator : BaseValidator<Passwords>
    {
        public const string LengthError = "Length";
        public const string ComplexityError = "Complexity";

        public PasswordsValidator(ILocalizationService localizationService, BaseNewPassword localization) : base(localizationService)
        {
            // Overrides the base stop-on-first-failure mode; for example "abc" yields a length
            // failure plus uppercase, symbol and digit failures.
            CascadeMode = CascadeMode.Continue;

            var passwordEmptyMessage = Localization.EmptyPassword;

            // The password must be 8 to 64 characters long and contain an uppercase letter, a
            // lowercase letter, one of the listed symbols and a digit.
            RuleFor(passwords => passwords.Password)
                .NotNull().WithMessage(passwordEmptyMessage).WithErrorCode(LengthError)
                .NotEmpty().WithMessage(passwordEmptyMessage).WithErrorCode(LengthError)
                .Length(8, 64).WithMessage(localization.LengthRequirement).WithErrorCode(LengthError)
                .Matches(".*[A-Z].*").WithMessage(localization.ComplexRequirement).WithErrorCode(ComplexityError)
                .Matches(".*[a-z].*").WithMessage(localization.ComplexRequirement).WithErrorCode(ComplexityError)
                .Matches(@"[\@\#\$\%\^\&\*_\!\+\=\[\]\{\}\|\-\\\:\‘\,\.\?\/\`\~\""\(\)\;]").WithMessage(localization.ComplexRequirement).WithErrorCode(ComplexityError)
                .Matches(".*\\d.*").WithMessage(localization.ComplexRequirement).WithErrorCode(ComplexityError);

            // The confirmation must be present and equal to Password, and its failures carry no
            // error code.
            RuleFor(passwords => passwords.PasswordConfirmation)
                .NotNull().WithMessage(passwordEmptyMessage)
                .NotEmpty().WithMessage(passwordEmptyMessage)
                .Equal(passwords => passwords.Password).WithMessage(Localization.PasswordsDontMatch);
        }
    }
}
