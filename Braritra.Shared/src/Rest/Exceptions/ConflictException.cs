using System;

namespace Braritra.Shared.Rest.Exceptions
{
    /// <summary>
    /// Thrown when the request conflicts with the state of the service (HTTP 409).
    /// </summary>
    public class ConflictException : Exception
    {
        /// <summary>
        /// Raised for a 409, with status and reason in the inner HttpRequestException.
        /// </summary>
        public ConflictException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
