using System;

namespace Braritra.Shared.Rest.Exceptions
{
    /// <summary>
    /// Thrown when the service no longer supports this app version (HTTP 412).
    /// </summary>
    public class PreconditionFailedException : Exception
    {
        /// <summary>
        /// Raised for a 412. GetResult attaches no inner exception here.
        /// </summary>
        public PreconditionFailedException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
