/*
 * Validates a phone number by passing its Number to the phone number service's IsValid check.
 */
using FluentValidation;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Validators;
using Lucy.Core.Services.Misc;

namespace Lucy.Core.Validators
{
    public class PhoneNumberValidator : BaseValidator<PhoneNumber>
    {
        public PhoneNumberValidator(ILocalizationService localizationService, IPhoneNumberService phoneNumberService) : base(localizationService)
        {
            // No null or empty rule precedes Must, so IsValid receives whatever Number holds,
            // including null.
            RuleFor(phoneNumber => phoneNumber.Number)
                .Must(phoneNumberService.IsValid)
                .WithMessage(Localization.IncorrectPhoneNumberFormat);
        }
    }
}
