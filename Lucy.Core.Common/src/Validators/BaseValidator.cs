/*
 * Base for the app's FluentValidation validators: it stops each rule chain at its first failing
 * check and exposes the localized validation error texts to subclasses.
 */
using FluentValidation;
using Lucy.Core.Common.Services.Localization;
using static Lucy.Core.Common.Services.Localization.Localization;

namespace Lucy.Core.Common.Validators
{
    public class BaseValidator<T> : AbstractValidator<T>
    {
        protected ValidationErrors Localization { get; }

        public BaseValidator(ILocalizationService localizationService)
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;
            Localization = localizationService.Localized.ValidationErrors;
        }
    }
}
