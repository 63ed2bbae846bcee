/*
 * Holds a password and its confirmation, trimming whitespace from each; null inputs stay null.
 */
namespace Lucy.Core.Common.Models
{
    public class Passwords
    {
        public Passwords(string password, string passwordConfirmation)
        {
            Password = password?.Trim();
            PasswordConfirmation = passwordConfirmation?.Trim();
        }

        public string Password { get; }

        public string PasswordConfirmation { get; }
    }
}
