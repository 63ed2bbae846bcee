/*
 * Validates a username by applying the email validator's rules to the same object and also
 * requiring a non-empty Name.
 */
using FluentValidation;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Validators;

namespace Lucy.Core.Validators
{
    public class UsernameValidator : BaseValidator<Username>
    {
        public UsernameValidator(ILocalizationService localizationService) : base(localizationService)
        {
            var emptyText = Localization.EmptyName;

            // Include merges EmailValidator's rules into this validator, so one Validate call
            // reports failures from both sets of rules.
            Include(new EmailValidator(localizationService));

            RuleFor(username => username.Name)
                .NotNull()
                .WithMessage(emptyText)
                .NotEmpty()
                .WithMessage(emptyText);
        }
    }
}
