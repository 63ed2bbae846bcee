/*
 * Wraps the creation of an HttpMessageHandler in a single factory method.
 */
using System.Net.Http;

namespace Braritra.Shared.Rest.Services
{
    public interface IHttpMessageHandlerFactory
    {
        HttpMessageHandler CreateHttpMessageHandler();
    }
}
