using System;

namespace Braritra.Shared.Rest.Exceptions
{
    /// <summary>
    /// Thrown when the service answers with an error the client does not handle itself.
    /// </summary>
    public class ServiceException : Exception
    {
        /// <summary>
        /// Raised for unmapped error statuses and for JSON that fails to deserialize.
        /// </summary>
        public ServiceException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
