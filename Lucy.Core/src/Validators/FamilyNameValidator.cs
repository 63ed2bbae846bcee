/*
 * Validates a family name: it must be present, not blank, and between 2 and 50 characters long.
 */
using FluentValidation;
using Lucy.Core.Common.Models.Family;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Validators;

namespace Lucy.Core.Validators
{
    public class FamilyNameValidator : BaseValidator<FamilyName>
    {
        public FamilyNameValidator(ILocalizationService localizationService) : base(localizationService)
        {
            var emptyText = Localization.EmptyFamilyName;

            // NotEmpty also rejects whitespace-only text, so "  " gets the empty message, while
            // "A" fails only the length rule and gets FamilyNameLength.
            RuleFor(familyName => familyName.Name)
                .NotNull()
                .WithMessage(emptyText)
                .NotEmpty()
                .WithMessage(emptyText)
                .Length(2, 50)
                .WithMessage(Localization.FamilyNameLength);
        }
    }
}
