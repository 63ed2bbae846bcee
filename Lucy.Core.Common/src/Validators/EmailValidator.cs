/*
 * Checks the Email of any IHasEmail object: it must be non-null, non-empty and match an email
 * pattern, and the inherited stop-on-first-failure mode reports only the first failing message.
 */
using System.Text.RegularExpressions;
using FluentValidation;
using Lucy.Core.Common.Models.ValidationInterfaces;
using Lucy.Core.Common.Services.Localization;

namespace Lucy.Core.Common.Validators
{
    public class EmailValidator : BaseValidator<IHasEmail>
    {
        public EmailValidator(ILocalizationService localizationService) : base(localizationService)
        {
            var emailEmptyMessage = Localization.EmptyEmail;

            RuleFor(sender => sender.Email)
                .NotNull().WithMessage(emailEmptyMessage)
                .NotEmpty().WithMessage(emailEmptyMessage)
                .Must(IsValidEmail).WithMessage(Localization.IncorrectEmailFormat);
        }

        private bool IsValidEmail(string email)
        {
            var regex = new Regex(@"^(([^<>()[\]\\.,;:\s@""]+(\.[^<>()[\]\\.,;:\s@""]+)*)|("".+""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$");

            return regex.IsMatch(email);
        }
    }
}
