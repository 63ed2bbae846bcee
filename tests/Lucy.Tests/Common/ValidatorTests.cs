/*
 * Runs the credential and new-password validators with the English texts and compares their
 * messages with the ones the screens show. Failing cases name the expected text with nameof, and
 * reflection reads that property from the loaded texts, so one theory covers several rules.
 */
using System.Linq;
using Braritra.Shared.Logging;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Validators;
using Xunit;
using static Lucy.Core.Common.Services.Localization.Localization;

namespace Lucy.Tests.Common
{
    /// <summary>
    /// The rules that the sign-in and account screens rest on, with the messages they show.
    /// </summary>
    public class ValidatorTests
    {
        private static readonly Lucy.Host.HostLocalizationService Texts = CreateTexts();

        private static Lucy.Host.HostLocalizationService CreateTexts()
        {
            var service = new Lucy.Host.HostLocalizationService(new LogService());
            service.Initialize(Localization.LocalizationPath);
            return service;
        }

        private static ValidationErrors Errors => Texts.Localized.ValidationErrors;

        [Theory]
        [InlineData(null, "secret", nameof(ValidationErrors.EmptyEmail))]
        [InlineData("", "secret", nameof(ValidationErrors.EmptyEmail))]
        [InlineData("anna.example.com", "secret", nameof(ValidationErrors.IncorrectEmailFormat))]
        [InlineData("anna@example", "secret", nameof(ValidationErrors.IncorrectEmailFormat))]
        [InlineData("anna@example.com", "", nameof(ValidationErrors.EmptyPassword))]
        [InlineData("anna@example.com", null, nameof(ValidationErrors.EmptyPassword))]
        public void CredentialsNeedAWellFormedEmailAndAPassword(string email, string password, string expectedText)
        {
            var result = new CredentialsValidator(Texts).Validate(new Credentials(email, password));

            Assert.False(result.IsValid);
            // Single() also proves that each bad input gives exactly one error, e.g. an empty
            // email with a password reports only EmptyEmail and no format error.
            Assert.Equal(typeof(ValidationErrors).GetProperty(expectedText).GetValue(Errors), result.Errors.Single().ErrorMessage);
        }

        [Fact]
        public void CredentialsWithEmailAndPasswordAreValid()
        {
            // Spaces around the email do not make it invalid.
            Assert.True(new CredentialsValidator(Texts).Validate(new Credentials(" anna@example.com ", "secret")).IsValid);
        }

        /// <summary>
        /// Short1! has upper and lower case, a digit and a symbol but only seven characters, so
        /// only length fails; the other two are long enough but short on kinds of character.
        /// </summary>
        [Theory]
        [InlineData("Short1!", "LengthRequirement")]
        [InlineData("lowercase only", "ComplexRequirement")]
        [InlineData("UPPERCASE 123", "ComplexRequirement")]
        public void PasswordsBreakingTheRulesShowTheRule(string password, string expectedText)
        {
            var localization = Texts.Localized.NewPassword;
            var result = new PasswordsValidator(Texts, localization).Validate(new Passwords(password, password));

            // The password message comes from the NewPassword section handed to the validator, not
            // from ValidationErrors.
            Assert.Equal(typeof(BaseNewPassword).GetProperty(expectedText).GetValue(localization), result.GetPasswordErrorMessage());
        }

        /// <summary>
        /// The first has every kind, the second lacks upper case and the third lacks digits; all
        /// three pass.
        /// </summary>
        [Theory]
        [InlineData("Sunflower42!")]
        [InlineData("sunflower42!")]
        [InlineData("Sunflower!!!")]
        public void PasswordMayMissOneKindOfCharacter(string password)
        {
            var result = new PasswordsValidator(Texts, Texts.Localized.NewPassword).Validate(new Passwords(password, password));

            Assert.Null(result.GetPasswordErrorMessage());
            Assert.Null(result.GetPasswordConfirmationErrorMessage());
        }

        [Fact]
        public void PasswordsThatDoNotMatchAreRefused()
        {
            var result = new PasswordsValidator(Texts, Texts.Localized.NewPassword).Validate(new Passwords("Sunflower42!", "Sunflower42?"));

            // A mismatch is reported on the confirmation only, while the password itself has no
            // error.
            Assert.Null(result.GetPasswordErrorMessage());
            Assert.Equal(Errors.PasswordsDontMatch, result.GetPasswordConfirmationErrorMessage());
        }
    }
}
