/*
 * Validates an invitation code: it must be present, not blank, and exactly six characters long,
 * using messages from the join-family localization section.
 */
using FluentValidation;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Validators;
using Lucy.Core.Models;

namespace Lucy.Core.Validators
{
    public class InvitationCodeValidator : BaseValidator<InvitationCode>
    {
        public InvitationCodeValidator(ILocalizationService localizationService) : base(localizationService)
        {
            var emptyText = localizationService.Localized.JoinFamily.EmptyInvitationCode;

            // Length(6) means exactly six, so both "12345" and "1234567" get the
            // InvitationCodeTooShort message.
            RuleFor(code => code.Code)
                .NotNull()
                .WithMessage(emptyText)
                .NotEmpty()
                .WithMessage(emptyText)
                .Length(6)
                .WithMessage(localizationService.Localized.JoinFamily.InvitationCodeTooShort);
        }
    }
}
