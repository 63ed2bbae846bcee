using System;

namespace Braritra.Shared.Rest.Exceptions
{
    /// <summary>
    /// Thrown when the service refuses the request (HTTP 403) or the user is not authenticated.
    /// </summary>
    public class ForbiddenException : Exception
    {
        /// <summary>
        /// Raised for a 403, and when a request still gets 401 after a token refresh.
        /// </summary>
        public ForbiddenException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
