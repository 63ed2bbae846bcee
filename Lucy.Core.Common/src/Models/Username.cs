using Lucy.Core.Common.Models.ValidationInterfaces;

namespace Lucy.Core.Common.Models
{
    /// <summary>
    /// The new or returning user, handed from screen to screen while an account is made or a password reset.
    /// </summary>
    public class Username : IHasEmail
    {
        public string Email { get; set; }

        public string Name { get; set; }

        public string VerificationCode { get; set; }

        public string Country { get; set; }

        /// <summary>
        /// Overwrites both values together, including with null.
        /// </summary>
        public void UpdateNameAndEmail(string name, string email)
        {
            Name = name;
            Email = email;
        }
    }
}
