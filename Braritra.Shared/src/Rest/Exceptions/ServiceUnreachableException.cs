using System;

namespace Braritra.Shared.Rest.Exceptions
{
    /// <summary>
    /// Thrown when the service cannot be reached over the network.
    /// </summary>
    public class ServiceUnreachableException : Exception
    {
        /// <summary>
        /// Raised when a send fails with a System.Net, Java.Net or Java.IO exception.
        /// </summary>
        public ServiceUnreachableException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
