/*
 * REST client for loved-one endpoints under "lovedone/", built on the RestLucyService helpers. The
 * constructor adds an X-ClientId header from the current LucyContext user id. Fetching uses a
 * custom parser that counts 404 as success with no loved one. A photo upload is sent as a
 * hand-built multipart PUT inside the base class's unauthorized-retry wrapper.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Braritra.Shared.Rest.Models;
using Braritra.Shared.Rest.Services;
using Lucy.Core.Common.Models.LovedOne;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.LucyApi.Rest;
using Lucy.Core.CI;
using Newtonsoft.Json;

namespace Lucy.Core.Services.LucyApi.Rest
{
    public class RestLovedOneService : RestLucyService, ILovedOneService
    {
        public RestLovedOneService(ISecurityManager securityManager, IHttpMessageHandlerFactory httpMessageHandlerFactory, ILogService logService, LucyContext lucyContext)
            : base(securityManager, httpMessageHandlerFactory, logService)
        {
            // The header value is fixed when the service is constructed; later changes to
            // lucyContext.UserId do not reach this client.
            Client.DefaultRequestHeaders.Add("X-ClientId", lucyContext.UserId.ToString());
        }

        protected override string RelativeUri => "lovedone/";

        public Task<ResponseData<LovedOneModel>> GetLovedOneAsync()
        {
            // Through TryGetLovedOneResult, a 404 gives a successful response whose value is null,
            // not an error.
            return SendAsync<LovedOneModel>(HttpMethod.Get, "getlovedone", null, true, TryGetLovedOneResult);
        }

        public Task<ResponseData> CreateOrUpdateLovedOneAsync(LovedOneModel model)
        {
            return PostAsync("createorupdatelovedone", model);
        }

        public Task<ResponseData> UpdatePhotoAsync(byte[] image)
        {
            // The method is not async, so a null image throws straight to the caller before any
            // request starts, not as a faulted task.
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image));
            }

            return SendRequestAsync(token => RequestTask(image, token), CancellationSource.Token);
        }

        public Task<ResponseData> RemovePhotoAsync()
        {
            return DeleteAsync("removephoto");
        }

        private Task RequestTask(byte[] image, CancellationToken cancellationToken)
        {
            // The request is built inside the retry lambda, so every attempt gets a new
            // HttpRequestMessage; an HttpRequestMessage cannot be sent twice.
            return RetryIfUnauthorized(async () =>
            {
                using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Put, "updatephoto");
                EnsureAuthorizationHeader(request);

                ByteArrayContent byteContent = new ByteArrayContent(image);
                // The server receives the bytes as a form part named "photo" with file name
                // "image".
                byteContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    Name = "photo",
                    FileName = "image",
                };
                byteContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

                MultipartFormDataContent multipartFormDataContent = new MultipartFormDataContent()
                {
                    byteContent
                };
                request.Content = multipartFormDataContent;

                using HttpResponseMessage response = await SendRequestAsync(request, cancellationToken);
                return await GetResult(response, EmptyResultParser()).ConfigureAwait(false);
            });
        }

        /// <summary>
        /// A 404 returns true with a null result, any other non-success status returns false, and a
        /// success deserializes the body.
        /// </summary>
        private bool TryGetLovedOneResult(HttpResponseMessage response, JsonTextReader json, out LovedOneModel result)
        {
            result = null;
            if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return true;
            }

            if (!response.IsSuccessStatusCode)
            {
                return false;
            }

            result = Serializer.Deserialize<LovedOneModel>(json);
            return true;
        }
    }
}
