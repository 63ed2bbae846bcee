/*
 * Reduces a password validation result to at most one message per field.
 */
using System.Linq;
using FluentValidation.Results;

namespace Lucy.Core.Common.Validators
{
    public static class ValidationResultExtensions
    {
        /// <summary>
        /// A password counts as failed on any Length-coded error or on two or more Complexity-coded
        /// errors, so a single missed complexity check, such as only lacking a digit, is tolerated.
        /// </summary>
        private static bool HasPasswordFailed(this ValidationResult result)
        {
            return result.Errors.Any(t => t.PropertyName == nameof(Models.Passwords.Password) && t.ErrorCode == PasswordsValidator.LengthError) || result.Errors.Count(t => t.PropertyName == nameof(Models.Passwords.Password) && t.ErrorCode == PasswordsValidator.ComplexityError) > 1;
        }

        public static string GetPasswordErrorMessage(this ValidationResult result)
        {
            // Returns the message of the first Password error in the result's order, or null when
            // the failure rule above is not met.
            return !result.HasPasswordFailed()
                ? null
                : result.Errors.First(t => t.PropertyName == nameof(Models.Passwords.Password)).ErrorMessage;
        }

        public static string GetPasswordConfirmationErrorMessage(this ValidationResult result)
        {
            return result.Errors.FirstOrDefault(t => t.PropertyName == nameof(Models.Passwords.PasswordConfirmation))?.ErrorMessage;
        }
    }
}
