/*
 * Client for the appuser/ endpoints: account creation and deletion, profile, password,
 * verification codes and push notification registration. Public methods reject null required
 * arguments and build an anonymous payload whose member names become the JSON field names. They
 * then pass the payload with a relative path to the base SendAsync, PostAsync or PutAsync. Typed
 * calls supply a response handler that maps status codes onto the result, so some failure statuses
 * arrive as handled results. Every call inherits RestLucyService's base address, version header
 * and authorization hook.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Braritra.Shared.Notifications;
using Braritra.Shared.Rest.Exceptions;
using Braritra.Shared.Rest.Models;
using Braritra.Shared.Rest.Services;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Security;
using Newtonsoft.Json;

namespace Lucy.Core.Common.Services.LucyApi.Rest
{
    public class RestUserService : RestLucyService, IUserService
    {
        protected override string RelativeUri => "appuser/";

        public RestUserService(ISecurityManager securityManager, IHttpMessageHandlerFactory httpMessageHandlerFactory, ILogService logService) : base(
            securityManager, httpMessageHandlerFactory, logService)
        {
        }

        public Task<ResponseData> ValidateProfileAsync()
        {
            // Posts to validateprofile with no body.
            return PostAsync("validateprofile", null);
        }

        public Task<ResponseData<AuthenticationResult>> CreateAccountAsync(string email, string password, string name,
            string verificationCode, string country)
        {
            // name is not checked and may be sent as null; the other four arguments are required.
            if (email == null) throw new ArgumentNullException(nameof(email));
            if (password == null) throw new ArgumentNullException(nameof(password));
            if (verificationCode == null) throw new ArgumentNullException(nameof(verificationCode));
            if (country == null) throw new ArgumentNullException(nameof(country));

            var payload = new
            {
                Username = email,
                Name = name,
                Password = password,
                VerificationCode = verificationCode,
                Country = country,
            };

            // TryGetAuthenticationResult reports 401 and 403 as handled, with a null
            // AuthenticationResult.
            return SendAsync<AuthenticationResult>(HttpMethod.Post, "createuser", payload, responseHandler: TryGetAuthenticationResult);
        }

        public Task<ResponseData<Account>> GetAccountAsync(bool forceRefresh)
        {
            return SendAsync<Account>(HttpMethod.Get, "getappuser", null, true);
        }

        public Task<ResponseData> RegisterForNotificationsAsync(string pushChannel, NotificationPlatform platform, NotificationTemplate<NotificationType>[] templates)
        {
            if (pushChannel == null) throw new ArgumentNullException(nameof(pushChannel));
            if (templates == null) throw new ArgumentNullException(nameof(templates));

            // The members keep the parameter names, so the JSON fields are pushChannel, platform
            // and templates.
            var payload = new
            {
                pushChannel,                
                platform,
                templates
            };

            return PutAsync("registerfornotifications", payload);
        }

        public Task<ResponseData> RegisterForNotificationsCIAsync(string pushChannel, NotificationPlatform platform,
            NotificationTemplate<NotificationType>[] templates)
        {
            if (pushChannel == null) throw new ArgumentNullException(nameof(pushChannel));
            if (templates == null) throw new ArgumentNullException(nameof(templates));

            var payload = new
            {
                pushChannel,
                platform,
                templates
            };

            // Same payload as RegisterForNotificationsAsync, sent to a separate endpoint;
            // NotificationSubscriber sends only its CI template subset here.
            return PutAsync("registerfornotificationsci", payload);
        }

        public Task<ResponseData> UnregisterFromAllNotificationsAsync(string pushChannel)
        {
            if (pushChannel == null) throw new ArgumentNullException(nameof(pushChannel));

            var payload = new
            {
                pushChannel
            };

            return SendAsync(HttpMethod.Post, "unregisterfromallnotifications", payload);
        }

        public Task<ResponseData> SendVerificationCodeAsync(string displayName, string email)
        {
            if (email == null) throw new ArgumentNullException(nameof(email));
            // displayName may be null, and language carries the current UI culture name, e.g.
            // "en-US".
            var payload = new
            {
                usernameDisplayString = displayName,
                username = email,
                language = CultureInfo.CurrentUICulture.Name
            };

            return SendAsync(HttpMethod.Post, "sendverificationcode", payload);
        }

        public Task<ResponseData<VerifyCodeResult>> VerifyCodeAsync(string email, string code, bool newAccount)
        {
            if (email == null) throw new ArgumentNullException(nameof(email));
            if (code == null) throw new ArgumentNullException(nameof(code));


            var payload = new
            {
                username = email,
                newAccount,
                code,
            };

            return SendAsync<VerifyCodeResult>(HttpMethod.Put, "verifycode", payload, responseHandler: TryGetVerifyCodeResult);

            // Checks run in order, so 401 (NewCodeRequired) and 403 (WrongCode) are classified
            // before the account checks, whatever newAccount is.
            bool TryGetVerifyCodeResult(HttpResponseMessage response, JsonTextReader json,
                out VerifyCodeResult result)
            {
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    result = VerifyCodeResult.NewCodeRequired;
                    return true;
                }

                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    result = VerifyCodeResult.WrongCode;
                    return true;
                }

                // Which status means a wrong account depends on the flow: 404 when verifying an
                // existing account, 409 when creating one. E.g. newAccount true with a 404 is not
                // matched here and reaches the generic path below.
                if ((!newAccount && response.StatusCode == HttpStatusCode.NotFound)
                    || (newAccount && response.StatusCode == HttpStatusCode.Conflict))
                {
                    result = VerifyCodeResult.WrongAccount;
                    return true;
                }

                // The out parameter must be assigned on every path, so Success is set first; a
                // non-success status then returns false with that value.
                result=VerifyCodeResult.Success;
                if (!response.IsSuccessStatusCode)
                    return false;

                return true;
            }
        }

        public Task<ResponseData<AuthenticationResult>> SetNewPasswordAsync(string email, string code,
            string password)
        {
            if (email == null) throw new ArgumentNullException(nameof(email));
            if (code == null) throw new ArgumentNullException(nameof(code));
            if (password == null) throw new ArgumentNullException(nameof(password));


            var payload = new
            {
                username = email,
                code,
                newPassword = password       
            };

            return SendAsync<AuthenticationResult>(HttpMethod.Post, "setnewpassword", payload, responseHandler: TryGetAuthenticationResult);
        }

        public Task<ResponseData> DeleteAccount()
        {
            return SendAsync(HttpMethod.Delete, "deleteuser", null, true);
        }

        public Task<ResponseData<bool>> ChangePassword(string currentPassword, string newPassword)
        {
            var payload = new
            {
                currentPassword,
                newPassword
            };

            // TryGetChangePasswordResult turns 403 into a handled false, so that status comes back
            // as a normal result.
            return SendAsync<bool>(HttpMethod.Post, "changepassword", payload, true, TryGetChangePasswordResult);
        }
        /// <summary>
        /// Maps 403 to a handled false, any other non-success status to an unhandled false, and
        /// success to true. The JSON body is never read.
        /// </summary>
        internal static bool TryGetChangePasswordResult(HttpResponseMessage response, JsonTextReader json, out bool result)
        {
            result = false;

            if (response.StatusCode == HttpStatusCode.Forbidden)
                return true;

            if (!response.IsSuccessStatusCode)
                return false;

            result = true;
            return true;
        }

        public Task<ResponseData> UpdateProfile(ProfileModel profileModel)
        {
            return PutAsync("updateprofile", profileModel);
        }

        public Task<ResponseData> SendInstructionsToEmail(string instructionsUrl)
        {
            var payload = new
            {
                instructionsUrl = instructionsUrl,
                language = CultureInfo.CurrentUICulture.Name
            };

            // language is the current UI culture name, as in SendVerificationCodeAsync.
            return PostAsync("sendinstructionstoemail", payload);
        }

        public Task<ResponseData<bool>> IsCommunicationTypeBlocked(CommunicationType communicationType)
        {
            // The single enum member becomes the communicationType field; PostAsync<bool> reads
            // the response as a boolean.
            var content = new { communicationType = communicationType };

            return PostAsync<bool>("iscommunicationtypeblockedforuser", content);
        }

        /// <summary>
        /// Unlike the handler in RestAuthenticationService, this one deserializes the body only on
        /// success. For 401 and 403 it returns true with a null result, so callers can receive a
        /// handled response with no AuthenticationResult.
        /// </summary>
        private bool TryGetAuthenticationResult(HttpResponseMessage response,
            JsonTextReader json, out AuthenticationResult result)
        {
            result = null;

            // Not authenticated or if a 403 is returned (blocked for some reason)
            if (response.StatusCode == HttpStatusCode.Unauthorized ||
                response.StatusCode == HttpStatusCode.Forbidden)
                return true;

            if (!response.IsSuccessStatusCode)
                return false;

            result = Serializer.Deserialize<AuthenticationResult>(json);
            return true;
        }

    }
}
