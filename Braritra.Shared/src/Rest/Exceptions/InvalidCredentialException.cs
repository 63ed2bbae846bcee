using System;

namespace Braritra.Shared.Rest.Exceptions
{
    /// <summary>
    /// Thrown when the service refuses the user name or password.
    /// </summary>
    public class InvalidCredentialException : Exception
    {
        /// <summary>
        /// innerException is optional and defaults to null.
        /// </summary>
        public InvalidCredentialException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
