/*
 * Holds two string constants whose values equal their own names through nameof.
 */
namespace Lucy.Core.Validators
{
    public static class UsernameValidationConstants
    {
        public const string Email = nameof(Email);
        public const string Name = nameof(Name);
    }
}
