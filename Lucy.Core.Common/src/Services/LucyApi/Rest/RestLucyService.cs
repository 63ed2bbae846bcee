/*
 * Base class for calls to the API that need a signed-in user. Requests resolve under the api/ path
 * and carry the shared version header and no-cache. The authorization hook attaches the current
 * user's access token as a Bearer header. Token renewal goes to the security manager.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Braritra.Shared.Rest;
using Braritra.Shared.Rest.Exceptions;
using Braritra.Shared.Rest.Services;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Utilities;

namespace Lucy.Core.Common.Services.LucyApi.Rest
{
    public abstract class RestLucyService : RestServiceNoCache
    {
        protected readonly ISecurityManager SecurityManager;

        /// <summary>
        /// Also read by RestAuthenticationService, so changing it changes the version both clients
        /// send.
        /// </summary>
        public const string ApiVersion = "1.1";

        protected override Uri BaseUri => new Uri(new Uri(Constants.LucyApiUrl ?? "https://service.example"), "api/");

        protected RestLucyService(ISecurityManager securityManager, IHttpMessageHandlerFactory httpMessageHandlerFactory, ILogService logService) : base(httpMessageHandlerFactory, logService)
        {
            SecurityManager = securityManager;
            Client.DefaultRequestHeaders.Add("X-API-VERSION", ApiVersion);
            Client.DefaultRequestHeaders.CacheControl =
                new CacheControlHeaderValue {NoCache = true};
        }

        protected override void EnsureAuthorizationHeader(HttpRequestMessage request)
        {
            // Throws before any header is set when the user is not authenticated, so no request
            // goes out without a token.
            if (!SecurityManager.User.Identity.IsAuthenticated)
                throw new ForbiddenException("User is not authenticated");

            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", SecurityManager.User.Identity.AccessToken);
        }

        protected override Task RefreshAccessTokenAsync(CancellationToken token = default)
        {
            // The refresh always runs with CancellationToken.None; the token parameter is not
            // passed on.
            return SecurityManager.RefreshAccessToken(CancellationToken.None);
        }
    }
}
