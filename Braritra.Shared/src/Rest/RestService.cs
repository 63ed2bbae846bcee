/*
 * Base for JSON-over-HTTP clients built on DataService. Each call goes SendAsync →
 * RequestTaskAsync → SendRequestAsync(HttpRequestMessage) → GetResultAsync, which turns the status
 * code into either a parsed value or a typed exception. Authorized calls are retried once after
 * RefreshAccessTokenAsync when a 401 surfaces as UnauthorizedAccessException. Every public-facing
 * send links the caller's token to CancellationSource, so Dispose cancels all requests still in
 * flight. Thrown exceptions end up captured in the returned ResponseData rather than propagating.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Braritra.Shared.Models;
using Braritra.Shared.Rest.Exceptions;
using Braritra.Shared.Rest.Handlers;
using Braritra.Shared.Rest.Models;
using Braritra.Shared.Rest.Services;
using Newtonsoft.Json;

namespace Braritra.Shared.Rest
{
    /// <summary>
    /// Subclasses supply the base address and the token refresh, and may override
    /// EnsureAuthorizationHeader to attach credentials.
    /// </summary>
    public abstract class RestService : DataService, IDisposable
    {
        protected readonly CancellationTokenSource CancellationSource = new CancellationTokenSource();
        protected readonly JsonSerializer Serializer = JsonSerializer.CreateDefault();

        protected HttpClient Client { get; }

        protected abstract Uri BaseUri { get; }
        protected abstract string RelativeUri { get; }

        protected abstract Task RefreshAccessTokenAsync(CancellationToken token = default);

        protected RestService(IHttpMessageHandlerFactory httpMessageHandlerFactory, ICacheService cacheService, ILogService logService)
            : base(cacheService, logService)
        {
            var logHandler = httpMessageHandlerFactory.CreateHttpMessageHandler();
            // The logging handler is outermost and the timeout handler innermost; the debug
            // handler is added only when Serilog's Debug level is enabled.
            var timeoutHandler = new TimeoutHandler {DefaultTimeout = TimeSpan.FromSeconds(30)};

            Client = Serilog.Log.Logger.IsEnabled(Serilog.Events.LogEventLevel.Debug)
                ? HttpClientFactory.Create(logHandler, new DebugHandler(LogService), timeoutHandler)
                : HttpClientFactory.Create(logHandler, timeoutHandler);

            // Pinpoint fix: Set infinite the default 100s timeout
            Client.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
            // BaseUri and RelativeUri are read here, inside the base constructor, so overrides
            // must not depend on fields set by the derived constructor.
            Client.BaseAddress = new Uri(BaseUri, RelativeUri);
        }

        public void Dispose()
        {
            // Cancelling this source cancels every linked token created in SendAsync,
            // SendCachedAsync and SendCachedAppendingAsync.
            CancellationSource?.Cancel();
            CancellationSource?.Dispose();
        }

        [SuppressMessage("ReSharper", "InvertIf")]
        internal static bool IsNetworkException(Exception ex)
        {
            // Matches by namespace prefix, so platform networking exceptions count too:
            // System.Net.Http.HttpRequestException matches, while System.IO.IOException does not.
            string typeName = ex.GetType().FullName;
            return typeName != null && (typeName.StartsWith("System.Net.", StringComparison.Ordinal) || typeName.StartsWith("Java.Net.", StringComparison.Ordinal) || typeName.StartsWith("Java.IO.", StringComparison.Ordinal));
        }

        protected string ConvertToJson(object content)
        {
            // Invariant culture keeps number and date formatting in the JSON independent of the
            // device locale.
            using (var stringWriter = new StringWriter(new StringBuilder(256), CultureInfo.InvariantCulture))
            using (var jsonTextWriter = new JsonTextWriter(stringWriter))
            {
                Serializer.Serialize(jsonTextWriter, content);
                return stringWriter.ToString();
            }
        }

        protected HttpRequestMessage CreateRequest(HttpMethod method, string requestUri, object content)
        {
            var request = new HttpRequestMessage(method, requestUri);
            // Without content the request is sent with no body.
            if (content == null)
                return request;

            string json = ConvertToJson(content);
            request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            return request;
        }

        protected virtual Task<ResponseData> DeleteAsync(string requestUri, object content, CancellationToken token = default)
        {
            return SendAsync(HttpMethod.Delete, requestUri, content, true, token);
        }

        /// <summary>
        /// For calls whose body is ignored: success yields null, and any other status returns false
        /// so that GetResultAsync maps it to an exception.
        /// </summary>
        protected TryGetResultFunc<object> EmptyResultParser()
        {
            return (HttpResponseMessage response, JsonTextReader json, out object result) =>
            {
                result = null;
                return response.IsSuccessStatusCode;
            };
        }

        /// <summary>
        /// Called before every authorized attempt, including the retry after a token refresh.
        /// </summary>
        protected virtual void EnsureAuthorizationHeader(HttpRequestMessage request)
        { }

        [SuppressMessage("ReSharper", "MemberCanBeProtected.Global")]
        protected virtual Task<ResponseData<T>> GetAsync<T>(string requestUri, CancellationToken token = default)
        {
            return SendAsync<T>(HttpMethod.Get, requestUri, null, true, token: token);
        }
        /// <summary>
        /// Returns the parsed value or throws a typed exception; only the last URI segment is
        /// logged.
        /// </summary>
        protected async Task<T> GetResultAsync<T>(HttpResponseMessage response, TryGetResultFunc<T> tryGetResult)
        {
            string endpoint = response.RequestMessage.RequestUri.Segments.Last();
            LogService.Info($"HTTP {response.RequestMessage.Method} {endpoint}: {(int)response.StatusCode} ({response.StatusCode})");

            using (var stream = await response.Content.ReadAsStreamAsync())
            using (var streamReader = new StreamReader(stream))
            using (var json = new JsonTextReader(streamReader))
            {
                try
                {
                    if (tryGetResult(response, json, out T result))
                        return result;

                    var httpEx = new HttpRequestException($"{(int)response.StatusCode} ({response.ReasonPhrase})");

                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // Parses the 401 body whatever the status; if that body is not valid JSON,
                        // the JsonException branch turns it into a ServiceException, so no token
                        // refresh is attempted.
                        JsonResultParser<FailedAuthorizationResult>(false)(response, json, out FailedAuthorizationResult failedAuthResult);
                        if (failedAuthResult?.IsLocked == true)
                            throw new LockedAccountException("401 (Unauthorized)", httpEx);

                        if (failedAuthResult?.ShouldLogout == true)
                            throw new LoggedOutException("401 (Unauthorized)", httpEx);

                        // This exception type is the one RetryIfUnauthorizedAsync catches to
                        // refresh the token.
                        throw new UnauthorizedAccessException("401 (Unauthorized)", httpEx);
                    }

                    throw response.StatusCode switch
                    {
                        HttpStatusCode.Forbidden => new ForbiddenException("403 (Forbidden)", httpEx),
                        HttpStatusCode.Conflict => new ConflictException("409 (Conflict)", httpEx),
                        HttpStatusCode.PreconditionFailed => new PreconditionFailedException("412 (Precondition failed), app update required"),
                        _ => new ServiceException("Unknown server error", httpEx)
                    };
                }
                catch (JsonException ex)
                {
                    LogService.Warn(ex, $"HTTP {response.RequestMessage.Method} {endpoint}: failed deserializing JSON string");
                    throw new ServiceException("Failed deserializing JSON string", ex);
                }
                catch (Exception ex)
                {
                    LogService.Warn(ex, $"HTTP {response.RequestMessage.Method} {endpoint}: response failure");
                    throw;
                }
            }
        }

        /// <summary>
        /// With throwForNonSuccess false, the body is deserialized whatever the status; otherwise a
        /// non-success status returns false with the default value.
        /// </summary>
        protected TryGetResultFunc<T> JsonResultParser<T>(bool throwForNonSuccess = true)
        {
            return (HttpResponseMessage rsp, JsonTextReader json, out T result) =>
            {
                if (!throwForNonSuccess || rsp.IsSuccessStatusCode)
                {
                    result = Serializer.Deserialize<T>(json);
                    return true;
                }

                result = default;
                return false;
            };
        }

        protected virtual Task<ResponseData<T>> PostAsync<T>(string requestUri, object content, CancellationToken token = default)
        {
            return SendAsync<T>(HttpMethod.Post, requestUri, content, true, token: token);
        }

        protected virtual Task<ResponseData> PostAsync(string requestUri, object content, CancellationToken token = default)
        {
            return SendAsync(HttpMethod.Post, requestUri, content, true, token);
        }

        protected virtual Task<ResponseData> PutAsync(string requestUri, object content, CancellationToken token = default)
        {
            return SendAsync(HttpMethod.Put, requestUri, content, true, token);
        }

        protected virtual Task<ResponseData<T>> PutAsync<T>(string requestUri, object content, CancellationToken token = default)
        {
            return SendAsync<T>(HttpMethod.Put, requestUri, content, true, token: token);
        }

        protected virtual Task RequestTaskAsync(HttpMethod method, string requestUri, object content, bool authorized, CancellationToken cancellationToken = default)
        {
            // No parser is passed, so a success body is deserialized as object and discarded.
            return RequestTaskAsync<object>(method, requestUri, content, authorized, null, cancellationToken);
        }

        protected virtual Task<T> RequestTaskAsync<T>(HttpMethod method, string requestUri, object content, bool authorized, TryGetResultFunc<T> parser, CancellationToken cancellationToken = default)
        {
            // Builds a new request message on each attempt, because HttpClient refuses to send the
            // same HttpRequestMessage twice.
            async Task<T> ExecuteRequestAsync()
            {
                using var request = CreateRequest(method, requestUri, content);
                if (authorized)
                    EnsureAuthorizationHeader(request);

                using var response = await SendRequestAsync(request, cancellationToken);

                return await GetResultAsync(response, parser ?? JsonResultParser<T>());
            }

            if (authorized)
                return RetryIfUnauthorizedAsync(ExecuteRequestAsync, cancellationToken);

            return ExecuteRequestAsync();
        }

        /// <summary>
        /// Allows two attempts. The first attempt drops attemptsLeft from 2 to 1, and a 401 then
        /// triggers a refresh. The second drops it to 0, and a further 401 becomes
        /// ForbiddenException. Exceptions from RefreshAccessTokenAsync propagate directly.
        /// </summary>
        protected virtual async Task<T> RetryIfUnauthorizedAsync<T>(Func<Task<T>> requestTask, CancellationToken token = default)
        {
            for (var attemptsLeft = 2; ; )
            {
                try
                {
                    attemptsLeft--;
                    return await requestTask();
                }
                catch (UnauthorizedAccessException ex)
                {
                    if (attemptsLeft <= 0)
                        throw new ForbiddenException("New access token did not work", ex);

                    await RefreshAccessTokenAsync(token);
                }
            }
        }

        protected virtual async Task<ResponseData<T>> SendAsync<T>(HttpMethod method, string requestUri, object content, bool authorized, TryGetResultFunc<T> parser = null, CancellationToken token = default)
        {
            // The linked source lives until the awaited request finishes, and it is then disposed.
            using var cancellationSource = CancellationTokenSource.CreateLinkedTokenSource(CancellationSource.Token, token);
            // DataService.SendRequestAsync catches whatever RequestTaskAsync throws and stores it
            // as the ResponseData's Error.
            return await SendRequestAsync(t => RequestTaskAsync(method, requestUri, content, authorized, parser, t), cancellationSource.Token);
        }

        protected virtual async Task<ResponseData> SendAsync(HttpMethod method, string requestUri, object content, bool authorized, CancellationToken token = default)
        {
            using var cancellationSource = CancellationTokenSource.CreateLinkedTokenSource(CancellationSource.Token, token);
            return await SendRequestAsync(t => RequestTaskAsync(method, requestUri, content, authorized, t), cancellationSource.Token);
        }

        protected virtual async Task<ResponseData<IList<T>>> SendCachedAppendingAsync<T>(string requestUri, string key, TimeSpan expiration, TryGetResultFunc<IList<T>> parser = null, CancellationToken token = default)
        {
            using var cancellationSource = CancellationTokenSource.CreateLinkedTokenSource(CancellationSource.Token, token);
            // Always an authorized GET; each successful page is appended to the cached list.
            return await GetCachedByAppendingAsync(t => RequestTaskAsync(HttpMethod.Get, requestUri, null, true, parser, t), key, expiration, cancellationSource.Token);
        }

        protected virtual async Task<ResponseData<T>> SendCachedAsync<T>(string requestUri, string key, TimeSpan expiration, bool force, TryGetResultFunc<T> parser = null, CancellationToken token = default)
        {
            using var cancellationSource = CancellationTokenSource.CreateLinkedTokenSource(CancellationSource.Token, token);
            // Always an authorized GET; force bypasses an unexpired cache entry.
            return await GetCachedAsync(t => RequestTaskAsync(HttpMethod.Get, requestUri, null, true, parser, t), key, expiration, force, cancellationSource.Token);
        }

        protected async Task<HttpResponseMessage> SendRequestAsync(HttpRequestMessage request, CancellationToken cancellationToken = default)
        {
            try
            {
                LogService.Info($"HTTP {request.Method} {request.RequestUri}");
                return await Client.SendAsync(request, cancellationToken);
            }
            catch (Exception ex)
            {
                LogService.Warn(ex, $"HTTP {request.Method} {request.RequestUri}: request failure");

                // Cancellation is checked first, so a network failure that happens during
                // cancellation is reported as cancellation.
                if (cancellationToken.IsCancellationRequested)
                    throw new OperationCanceledException("Operation canceled", ex);

                if (IsNetworkException(ex))
                    throw new ServiceUnreachableException($"The host \"{Client.BaseAddress.Host}\" is not reachable", ex);

                throw;
            }
        }

        /// <summary>
        /// Try-style parser: returns whether output is a usable result for this response; false
        /// lets GetResultAsync raise a status-specific exception.
        /// </summary>
        protected delegate bool TryGetResultFunc<T>(HttpResponseMessage response, JsonTextReader json, out T output);
    }
}
