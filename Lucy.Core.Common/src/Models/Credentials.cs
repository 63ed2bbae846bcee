/*
 * Holds an email and password pair, trimming surrounding whitespace from both; a null argument
 * stays null.
 */
using Lucy.Core.Common.Models.ValidationInterfaces;

namespace Lucy.Core.Common.Models
{
    public class Credentials : IHasEmail
    {
        public Credentials(string email, string password)
        {
            Email = email?.Trim();
            Password = password?.Trim();
        }

        public string Email { get; }

        public string Password { get; }
    }
}
