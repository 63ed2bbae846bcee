/*
 * Implements the transmitter calls as HTTP requests under the transmitter/ path through the
 * RestLucyService base, and sends the user id in an X-ClientId header. The status call uses its
 * own result check, so a 404 yields no status instead of a failure. The other calls are plain
 * posts.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Braritra.Shared.Rest.Models;
using Braritra.Shared.Rest.Services;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.LucyApi.Rest;
using Newtonsoft.Json;

namespace Lucy.Core.CI.Services.LucyApi.Rest
{
    public class RestTransmitterService : RestLucyService, ITransmitterService
    {
        public RestTransmitterService(ISecurityManager securityManager, IHttpMessageHandlerFactory httpMessageHandlerFactory, ILogService logService, LucyContext lucyContext) : base(securityManager, httpMessageHandlerFactory, logService)
        {
            // Added once at construction, so the user id in effect at that time goes with every
            // request this instance makes.
            Client.DefaultRequestHeaders.Add("X-ClientId", lucyContext.UserId.ToString());
        }

        protected override string RelativeUri => "transmitter/";

        public Task<ResponseData<StatusResult>> GetStatusAsync()
        {
            return SendAsync<StatusResult>(HttpMethod.Get, "getstatus", null, true, TryGetResult);

            #pragma warning disable HAA0401 // Allocation of lambda capturing outside variable.
            // Yields true with a null result on 404, false on any other non-success code, and
            // otherwise true with the body deserialized into StatusResult.
            bool TryGetResult(HttpResponseMessage response, JsonTextReader json, out StatusResult result)
            #pragma warning restore HAA0401 // Allocation of lambda capturing outside variable.
            {
                result = null;

                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return true;
                }

                if (!response.IsSuccessStatusCode)
                {
                    return false;
                }

                result = Serializer.Deserialize<StatusResult>(json);

                return true;
            }
        }

        public Task<ResponseData> ConnectTransmitterAsync(string identifier)
        {
            // A null identifier throws before any request is made.
            if (identifier == null)
            {
                throw new ArgumentNullException(nameof(identifier));
            }

            var requestData = new { identifier };

            return PostAsync("connect", requestData);
        }

        public Task<ResponseData<bool>> TestConnectionAsync()
        {
            // Posts an empty anonymous object as the body and reads the bool result through
            // PostAsync<bool>.
            var dummyData = new {};

            return PostAsync<bool>("testconnection", dummyData);
        }

        public Task<ResponseData> DisconnectTransmitterAsync()
        {
            return PostAsync("disconnect");
        }
    }
}
