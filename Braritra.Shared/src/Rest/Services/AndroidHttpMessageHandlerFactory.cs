/*
 * Creates a new Android native client handler on each call, to serve as the innermost transport
 * beneath HttpClient's delegating handlers.
 */
using System.Net.Http;

namespace Braritra.Shared.Rest.Services
{
    public class AndroidHttpMessageHandlerFactory : IHttpMessageHandlerFactory
    {
        public HttpMessageHandler CreateHttpMessageHandler()
        {
            return new Xamarin.Android.Net.AndroidClientHandler();
        }
    }
}
