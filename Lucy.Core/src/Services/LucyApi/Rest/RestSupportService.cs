/*
 * REST client for support endpoints under "support/", sending the X-ClientId header taken from
 * LucyContext at construction. It covers connecting a transmitter, uploading log files as
 * multipart form data, checking the API and latest app versions, listing pharmacies, and sending
 * support and survey emails. Log uploads open the files again on every retry attempt and close
 * them once the request has been sent.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Braritra.Shared.Rest.Models;
using Braritra.Shared.Rest.Services;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.LucyApi.Rest;
using Lucy.Core.CI;
using Lucy.Core.Models;
using Xamarin.Essentials;

namespace Lucy.Core.Services.LucyApi.Rest
{
    public class RestSupportService : RestLucyService, ISupportService
    {
        protected override string RelativeUri => "support/";

        public RestSupportService(ISecurityManager securityManager, IHttpMessageHandlerFactory httpMessageHandlerFactory, ILogService logService, LucyContext lucyContext)
            : base(securityManager, httpMessageHandlerFactory, logService)
        {
            Client.DefaultRequestHeaders.Add("X-ClientId", lucyContext.UserId.ToString());
        }

        public Task<ResponseData<object>> ConnectTransmitterAsync(string identifier)
        {
            // A null identifier throws synchronously. The body is an anonymous object with a
            // single identifier property.
            if (identifier == null)
            {
                throw new ArgumentNullException(nameof(identifier));
            }

            var model = new { identifier };
            return PostAsync<object>("connect", model);
        }

        public Task<ResponseData> UploadLogs(string[] filePaths)
        {
            // A null or empty array throws ArgumentException straight to the caller, before any
            // request starts.
            if (filePaths == null || filePaths.Length == 0)
            {
                throw new ArgumentException("File paths are required", nameof(filePaths));
            }

            return SendRequestAsync(token => RequestTask(filePaths, token), CancellationSource.Token);
        }

        private Task RequestTask(string[] filePaths, CancellationToken cancellationToken)
        {
            // The whole body runs again on an unauthorized retry, so the files are reopened and a
            // new request is built for each attempt.
            return RetryIfUnauthorized(async () =>
            {
                using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "uploadmobilelogs");
                EnsureAuthorizationHeader(request);

                MultipartFormDataContent multipartFormDataContent = new MultipartFormDataContent();
                // Opened streams are tracked so the finally block can close them, even when
                // opening a later file throws partway through the loop.
                List<Stream> fileStreams = new List<Stream>();

                HttpResponseMessage response;
                try
                {
                    foreach (string filePath in filePaths)
                    {
                        FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                        fileStreams.Add(fileStream);

                        StreamContent fileContent = new StreamContent(fileStream);
                        fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                        {
                            Name = "files",
                            FileName = GetBlobFileName(filePath),
                        };
                        fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

                        multipartFormDataContent.Add(fileContent);
                    }

                    request.Content = multipartFormDataContent;
                    response = await SendRequestAsync(request, cancellationToken);
                }
                finally
                {
                    // The streams are closed only after SendRequestAsync has returned, because the
                    // content reads from them while the request is sent.
                    foreach (Stream fileStream in fileStreams)
                    {
                        fileStream.Dispose();
                    }
                }

                // The response is disposed after GetResult has read it.
                using (response)
                {
                    return await GetResult(response, EmptyResultParser()).ConfigureAwait(false);
                }
            });
        }

        public Task<ResponseData<string>> GetApiVersion()
        {
            return SendAsync<string>(HttpMethod.Get, "checkapiversion");
        }

        public Task<ResponseData<LatestAppVersionModel>> GetLatestAppVersion()
        {
            return SendAsync<LatestAppVersionModel>(HttpMethod.Get, "getlatestappversion");
        }

        /// <summary>
        /// Drops the extension, then the first four characters ("Logs".Length). For example
        /// "LogsApp.txt" on Android, for a profile with Id 42, gives "android_42_app". A missing
        /// user or profile leaves that segment empty, as in "android__app". A base name shorter
        /// than four characters makes Substring throw.
        /// </summary>
        private string GetBlobFileName(string filePath)
        {
            string logName = Path.GetFileNameWithoutExtension(filePath).Substring("Logs".Length);
            return $"{DeviceInfo.Platform}_{SecurityManager.User?.Profile?.Id}_{logName}".ToLower();
        }

        #region Find location

        public Task<ResponseData<IList<PharmacyModel>>> GetPharmaciesAsync()
        {
            return GetAsync<IList<PharmacyModel>>("getpharmacies");
        }

        #endregion

        #region User feedback

        /// <summary>
        /// The country code is passed through unchanged in the body, next to the title and comment.
        /// </summary>
        public Task<ResponseData> SendSupportEmailAsync(string title, string comment, string countryCode)
        {
            var model = new
            {
                Title = title,
                Comment = comment,
                CountryCode = countryCode
            };
            return PostAsync("sendsupportemail", model);
        }

        public Task<ResponseData> SendSurveyEmailAsync(int rating, string comment, string countryCode)
        {
            var model = new
            {
                Rating = rating,
                Comment = comment,
                CountryCode = countryCode
            };
            return PostAsync("sendsurveyemail", model);
        }

        #endregion
    }
}
