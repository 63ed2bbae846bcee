/*
 * Signs users in and renews their tokens by posting JSON to the auth endpoint, sending the shared
 * API version header and no-cache on every request. AuthenticateAsync and
 * RefreshAccessTokenAsync(string) each reject a null argument, build an anonymous payload and pass
 * it to RequestTokenAsync. RequestTokenAsync sends a POST through the base RequestTask with a
 * local handler that reads the body into an AuthenticationResult. The handler throws
 * InvalidCredentialException for the two denial codes and returns false for any other failure.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Braritra.Shared.Rest;
using Braritra.Shared.Rest.Exceptions;
using Braritra.Shared.Rest.Services;
using Lucy.Core.Common.Models;
using Newtonsoft.Json;

namespace Lucy.Core.Common.Services.LucyApi.Rest
{
    public class RestAuthenticationService : RestServiceNoCache, IAuthenticationService
    {
        /// <summary>
        /// When Constants.LucyApiUrl is null the literal fallback host is used, and RelativeUri
        /// "api/auth/" resolves under it.
        /// </summary>
        protected override Uri BaseUri => new Uri(Constants.LucyApiUrl ?? "https://service.example");

        protected override string RelativeUri => "api/auth/";

        /// <summary>
        /// The base refresh hook completes at once without doing anything for this service.
        /// </summary>
        protected override Task RefreshAccessTokenAsync(CancellationToken token = default)
        {
            return Task.CompletedTask;
        }

        public RestAuthenticationService(IHttpMessageHandlerFactory httpMessageHandlerFactory, ILogService logService) : base(httpMessageHandlerFactory, logService)
        {
            // Takes the version string from RestLucyService so both clients send the same
            // X-API-VERSION value.
            Client.DefaultRequestHeaders.Add("X-API-VERSION", RestLucyService.ApiVersion);
            Client.DefaultRequestHeaders.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue {NoCache = true};
        }

        public Task<AuthenticationResult> AuthenticateAsync(string userName, string password)
        {
            if (userName == null)
                throw new ArgumentNullException(nameof(userName));

            if (password == null)
                throw new ArgumentNullException(nameof(password));

            var content = new { Username = userName, Password = password };

            return RequestTokenAsync("signin", content);
        }

        public Task<AuthenticationResult> RefreshAccessTokenAsync(string refreshToken)
        {
            if (refreshToken == null)
                throw new ArgumentNullException(nameof(refreshToken));

            var content = new { refreshToken = refreshToken };

            return RequestTokenAsync("refreshtoken", content);
        }

        private Task<AuthenticationResult> RequestTokenAsync(string requestUri, object content)
        {
            return RequestTask<AuthenticationResult>(HttpMethod.Post, requestUri, content, false,
                TryGetAuthenticationRequestResult, CancellationSource.Token);

            bool TryGetAuthenticationRequestResult(HttpResponseMessage response, JsonTextReader json, out AuthenticationResult authenticationResult)
            {
                // The body is deserialized before the status check so that error responses still
                // provide ErrorCode and ErrorMessage.
                authenticationResult = Serializer.Deserialize<AuthenticationResult>(json);

                if (response.IsSuccessStatusCode)
                    return true;

                // The comparison is ordinal and case-sensitive, so ErrorCode "Access_Denied" does
                // not match and falls through to return false; a null result or null ErrorCode
                // also falls through.
                if (authenticationResult?.ErrorCode?.Equals("access_denied", StringComparison.Ordinal) == true
                    || authenticationResult?.ErrorCode?.Equals("invalid_grant", StringComparison.Ordinal) == true)
                    throw new InvalidCredentialException(authenticationResult.ErrorMessage);

                return false;
            }
        }        
    }
}
