/*
 * FluentValidation rules that check the transmitter code of any object exposing one.
 */
using FluentValidation;
using Lucy.Core.CI.Utilities;
using Lucy.Core.Common.Models.ValidationInterfaces;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Validators;

namespace Lucy.Core.CI.Validators
{
    /// <inheritdoc />
    public class TransmitterCodeValidator : BaseValidator<IHasTransmitterCode>
    {
        public TransmitterCodeValidator(ILocalizationService localizationService) : base(localizationService)
        {
            var validationMessage = Localization.EmptyTransmitterCode;

            // Validates the text after the first eight characters with spaces removed, or null
            // when there is no code. For example, eight leading characters followed by "123 456
            // 789 012 345" give 123456789012345. That value must be 15 digits, and its last three
            // must equal the checksum of the first twelve. Input of eight characters or fewer
            // becomes an empty string, so NotEmpty fails.
            RuleFor(sender => sender.TransmitterCode == null ? null : sender.TransmitterCode.Substring(System.Math.Min(8, sender.TransmitterCode.Length)).Replace(" ", ""))
               .NotNull()
               .WithMessage(validationMessage)
               .NotEmpty()
               .WithMessage(validationMessage)
               .Length(TransmitterCodeHelper.TransmitterCodeMaxLength)
               .WithMessage(Localization.TransmitterCodeLength)
               .Matches("^\\d+$")
               .WithMessage(Localization.OnlyDigits)
               .Must(code => TransmitterCodeHelper.IsTransmitterCodeValid(code))
               .WithMessage(Localization.InvalidTransmitterCode);
        }
    }
}
