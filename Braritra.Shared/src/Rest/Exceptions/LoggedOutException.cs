using System;

namespace Braritra.Shared.Rest.Exceptions
{
    /// <summary>
    /// Thrown when the service asks the app to log the user out (HTTP 401).
    /// </summary>
    public class LoggedOutException : Exception
    {
        /// <summary>
        /// Raised for a 401 whose body sets ShouldLogout but not IsLocked.
        /// </summary>
        public LoggedOutException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
