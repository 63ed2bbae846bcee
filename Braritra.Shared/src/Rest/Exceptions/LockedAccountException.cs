using System;

namespace Braritra.Shared.Rest.Exceptions
{
    /// <summary>
    /// Thrown when the service reports the account as locked (HTTP 401).
    /// </summary>
    public class LockedAccountException : Exception
    {
        /// <summary>
        /// Raised for a 401 whose body sets IsLocked. Checked before ShouldLogout.
        /// </summary>
        public LockedAccountException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
