/*
 * Base for REST clients that send JSON over one shared HttpClient and wrap each outcome in
 * ResponseData instead of throwing. A verb helper such as GetAsync calls SendAsync, which links
 * the service-wide cancellation source to the caller's token. SendRequestAsync then captures any
 * exception in ResponseData.Error. RequestTask builds the request, adds authorization, sends it
 * and hands the response to GetResult, which returns the parsed value or maps the status code to a
 * typed exception. Authorized calls pass through RetryIfUnauthorized, which refreshes the access
 * token once after a 401. Dispose cancels every call still linked to the shared source.
 */
using System;
using System.IO;
using System.Globalization;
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
using Serilog;

namespace Braritra.Shared.Rest
{
    public abstract class RestServiceNoCache : IDisposable
    {
        protected readonly ILogService LogService;

        /// <summary>
        /// Every SendAsync links its token to this source, so cancelling it in Dispose aborts all
        /// calls still in flight.
        /// </summary>
        protected readonly CancellationTokenSource CancellationSource = new CancellationTokenSource();
        protected readonly JsonSerializer Serializer = JsonSerializer.CreateDefault();

        protected RestServiceNoCache(IHttpMessageHandlerFactory httpMessageHandlerFactory, ILogService logService)
        {
            LogService = logService;

            // The factory's handler is the innermost one and performs the actual transport beneath
            // the delegating handlers.
            var messageHandler = httpMessageHandlerFactory.CreateHttpMessageHandler();

            // The per-request limit is enforced by this handler; Client.Timeout is set to infinite
            // below, so only this 30-second limit applies.
            var timeoutHandler = new TimeoutHandler { DefaultTimeout = TimeSpan.FromSeconds(30) };

            // The Serilog level is checked once, at construction, so raising the log level later
            // does not add body logging to an existing instance.
            Client = Log.Logger.IsEnabled(Serilog.Events.LogEventLevel.Debug) ?
                HttpClientFactory.Create(messageHandler, new DebugHandler(LogService), timeoutHandler) :
                HttpClientFactory.Create(messageHandler, timeoutHandler);

            Client.Timeout = Timeout.InfiniteTimeSpan;
            // BaseUri and RelativeUri are abstract and are read inside the base constructor,
            // before any derived constructor body runs, so overrides must not rely on fields set
            // there. Relative resolution follows Uri rules: a base path without a trailing slash
            // loses its last segment.
            Client.BaseAddress = new Uri(BaseUri, RelativeUri);
        }

        protected HttpClient Client { get; }

        protected abstract Uri BaseUri { get; }

        protected abstract string RelativeUri { get; }

        public void Dispose()
        {
            CancellationSource?.Cancel();
            CancellationSource?.Dispose();
        }

        protected abstract Task RefreshAccessTokenAsync(CancellationToken token = default);

        /// <summary>
        /// Classifies by the namespace of the exception's type name, covering .NET and Android Java
        /// networking and IO errors. For example, System.Net.Http.HttpRequestException matches,
        /// while System.Threading.Tasks.TaskCanceledException does not.
        /// </summary>
        internal static bool IsNetworkException(Exception ex)
        {
            var name = ex.GetType().FullName;
            return name != null &&
                (name.StartsWith("System.Net.", StringComparison.Ordinal) ||
                name.StartsWith("Java.Net.", StringComparison.Ordinal) ||
                name.StartsWith("Java.IO.", StringComparison.Ordinal));
        }

        /// <summary>
        /// Uses the shared Serializer and invariant culture; 256 is only the initial buffer
        /// capacity.
        /// </summary>
        protected string ConvertToJson(object content)
        {
            using (var sw = new StringWriter(new StringBuilder(256), CultureInfo.InvariantCulture))
            using (var jtw = new JsonTextWriter(sw))
            {
                Serializer.Serialize(jtw, content);
                return sw.ToString();
            }
        }

        /// <summary>
        /// Null content yields a request without a body, so no JSON Content-Type is sent.
        /// </summary>
        protected HttpRequestMessage CreateRequest(HttpMethod method, string requestUri, object content)
        {
            var requestMessage = new HttpRequestMessage(method, requestUri);

            if (content == null)
                return requestMessage;

            string json = ConvertToJson(content);
            requestMessage.Content = new StringContent(json, Encoding.UTF8, "application/json");

            return requestMessage;
        }

        protected virtual Task<ResponseData> DeleteAsync(string requestUri, object content = null, CancellationToken token = default)
        {
            return SendAsync(HttpMethod.Delete, requestUri, content, true, token);
        }

        /// <summary>
        /// Accepts any success status as done and ignores the body; a non-success status returns
        /// false, so GetResult maps it to an exception.
        /// </summary>
        protected TryGetResultFunc<object> EmptyResultParser()
        {
            return (HttpResponseMessage rsp, JsonTextReader json, out object result) =>
            {
                result = null;
                return rsp.IsSuccessStatusCode;
            };
        }

        /// <summary>
        /// Called again on every attempt, because RequestTask rebuilds the request each time, so a
        /// retry after RefreshAccessTokenAsync can carry the new token.
        /// </summary>
        protected virtual void EnsureAuthorizationHeader(HttpRequestMessage request)
        {
        }

        protected virtual Task<ResponseData<T>> GetAsync<T>(string requestUri, CancellationToken token = default)
        {
            return SendAsync<T>(HttpMethod.Get, requestUri, null, true, null, token);
        }

        protected async Task<T> GetResult<T>(HttpResponseMessage response, TryGetResultFunc<T> tryGetResult)
        {
            var endpoint = response.RequestMessage.RequestUri.Segments.Last();

            LogService.Info($"HTTP {response.RequestMessage.Method} {endpoint}: {(int)response.StatusCode} ({response.StatusCode})");

            using (var contentStream = await response.Content.ReadAsStreamAsync())
            using (var sr = new StreamReader(contentStream))
            using (var json = new JsonTextReader(sr))
            {
                try
                {
                    // A false return falls through to the status mapping below. With a custom
                    // parser, even a success status ends up as ServiceException in the default
                    // branch.
                    if (tryGetResult(response, json, out T result))
                        return result;

                    var httpException = new HttpRequestException($"{(int)response.StatusCode} ({response.ReasonPhrase})");

                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // Parses the 401 body despite its failure status. An empty body
                        // deserializes to null and gives the plain UnauthorizedAccessException. A
                        // locked account takes precedence over logout. Only the plain exception is
                        // caught by RetryIfUnauthorized for a token refresh; invalid JSON here
                        // becomes a ServiceException and is not retried.
                        JsonResultParser<FailedAuthorizationResult>(false)(response, json, out FailedAuthorizationResult error);

                        if (error?.IsLocked == true)
                            throw new LockedAccountException("401 (Unauthorized)", httpException);

                        if (error?.ShouldLogout == true)
                            throw new LoggedOutException("401 (Unauthorized)", httpException);

                        throw new UnauthorizedAccessException("401 (Unauthorized)", httpException);
                    }

                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.Forbidden:
                            throw new ForbiddenException("403 (Forbidden)", httpException);

                        case HttpStatusCode.Conflict:
                            throw new ConflictException("409 (Conflict)", httpException);

                        case HttpStatusCode.PreconditionFailed:
                            // Unlike the other cases, this exception carries no inner
                            // HttpRequestException.
                            throw new PreconditionFailedException("412 (Precondition failed), app update required");

                        default:
                            throw new ServiceException("Unknown server error", httpException);
                    }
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
        /// A simple parser that deserializes response as <typeparamref name="T"/> if status code is success.
        /// </summary>
        protected TryGetResultFunc<T> JsonResultParser<T>(bool throwForNonSuccess = true)
        {
            return (HttpResponseMessage rsp, JsonTextReader json, out T result) =>
            {
                // With throwForNonSuccess false, the body is deserialized whatever the status.
                if (throwForNonSuccess && !rsp.IsSuccessStatusCode)
                {
                    result = default;
                    return false;
                }

                result = Serializer.Deserialize<T>(json);
                return true;
            };
        }

        protected virtual Task<ResponseData<T>> PostAsync<T>(string requestUri, object content, CancellationToken token = default)
        {
            return SendAsync<T>(HttpMethod.Post, requestUri, content, true, null, token);
        }

        protected virtual Task<ResponseData> PostAsync(string requestUri, object content = null, CancellationToken token = default)
        {
            return SendAsync(HttpMethod.Post, requestUri, content, true, token);
        }

        protected virtual Task<ResponseData> PutAsync(string requestUri, object content = null, CancellationToken token = default)
        {
            return SendAsync(HttpMethod.Put, requestUri, content, true, token);
        }

        protected virtual Task<ResponseData<T>> PutAsync<T>(string requestUri, object content, CancellationToken token = default)
        {
            return SendAsync<T>(HttpMethod.Put, requestUri, content, true, null, token);
        }

        /// <summary>
        /// Uses a null parser, so JsonResultParser&lt;object&gt; applies: a success body is read
        /// and discarded, and a failure status still maps to an exception.
        /// </summary>
        protected virtual Task RequestTask(HttpMethod method, string requestUri, object content, bool authorized, CancellationToken token = default)
        {
            return RequestTask<object>(method, requestUri, content, authorized, null, token);
        }

        protected virtual Task<T> RequestTask<T>(HttpMethod method, string requestUri, object content, bool authorized, TryGetResultFunc<T> parser, CancellationToken token = default)
        {
            // The request is built inside the lambda so that each retry sends a fresh
            // HttpRequestMessage, since HttpClient does not resend a message that was already
            // sent.
            Func<Task<T>> requestTask = async () =>
            {
                using (var request = CreateRequest(method, requestUri, content))
                {
                    if (authorized)
                        EnsureAuthorizationHeader(request);

                    // The response stays undisposed until GetResult has finished reading its
                    // stream.
                    using (var response = await SendRequestAsync(request, token))
                        return await GetResult(response, parser ?? JsonResultParser<T>());
                }
            };

            if (authorized)
                return RetryIfUnauthorized(requestTask, token);

            return requestTask();
        }

        protected virtual async Task<T> RetryIfUnauthorized<T>(Func<Task<T>> requestTask, CancellationToken token = default)
        {
            // Two attempts in total. Trace: first call gets a 401, attemptsLeft drops to 1 and the
            // token is refreshed; second call gets a 401, attemptsLeft drops to 0 and the loop
            // breaks. Any other exception, including one from the refresh, propagates at once.
            int attemptsLeft = 2;
            UnauthorizedAccessException unauthorizedException;

            while (true)
            {
                try
                {
                    attemptsLeft--;
                    return await requestTask();
                }
                catch (UnauthorizedAccessException ex)
                {
                    unauthorizedException = ex;
                    if (attemptsLeft <= 0)
                        break;

                    await RefreshAccessTokenAsync(token);
                }
            }

            // A 401 that persists after a refresh is reported as Forbidden, wrapping the last 401.
            throw new ForbiddenException("New access token did not work", unauthorizedException);
        }

        protected virtual async Task<ResponseData<T>> SendAsync<T>(HttpMethod method, string requestUri, object content = null, bool authorized = false, TryGetResultFunc<T> responseHandler = null, CancellationToken token = default)
        {
            // The linked source lives until the awaited call completes, so either Dispose or the
            // caller's token cancels it.
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(CancellationSource.Token, token);
            return await SendRequestAsync(t => RequestTask(method, requestUri, content, authorized, responseHandler, t), cts.Token);
        }

        protected virtual async Task<ResponseData> SendAsync(HttpMethod method, string requestUri, object content, bool authorized = false, CancellationToken token = default)
        {
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(CancellationSource.Token, token);
            return await SendRequestAsync(t => RequestTask(method, requestUri, content, authorized, t), cts.Token);
        }

        /// <summary>
        /// Sends through the handler pipeline and translates transport failures: a cancelled caller
        /// token turns any failure into OperationCanceledException, and a network-namespace
        /// exception becomes ServiceUnreachableException. A TimeoutHandler expiry leaves token
        /// uncancelled, so it is not turned into OperationCanceledException here.
        /// </summary>
        protected async Task<HttpResponseMessage> SendRequestAsync(HttpRequestMessage request, CancellationToken token = default)
        {
            try
            {
                LogService.Info($"HTTP {request.Method} {request.RequestUri}");
                return await Client.SendAsync(request, token);
            }
            catch (Exception ex)
            {
                LogService.Warn(ex, $"HTTP {request.Method} {request.RequestUri}: request failure");

                if (token.IsCancellationRequested)
                    throw new OperationCanceledException("Operation canceled", ex);

                if (IsNetworkException(ex))
                    throw new ServiceUnreachableException($"The host \"{Client.BaseAddress.Host}\" is not reachable", ex);

                throw;
            }
        }

        protected async Task<ResponseData<TResult>> SendRequestAsync<TResult>(Func<CancellationToken, Task<TResult>> fetchOperation, CancellationToken token = default)
        {
            // Source is Live from the start, so a failed call also reports Live, with Value left
            // at its default.
            var result = new ResponseData<TResult> { Source = DataSource.Live };

            try
            {
                // Task.Run moves the fetch to the thread pool; if the token is already cancelled,
                // Task.Run cancels it and that is recorded as Error.
                result.Value = await Task.Run(() => fetchOperation(token), token);
                result.Source = DataSource.Live;
            }
            catch (Exception ex)
            {
                // Every exception, cancellation included, is captured rather than thrown, so
                // callers must check IsSuccessful.
                result.Error = ex;
            }

            return result;
        }

        protected async Task<ResponseData> SendRequestAsync(Func<CancellationToken, Task> fetchOperation, CancellationToken token = default)
        {
            var result = new ResponseData();

            try
            {
                // Unlike the generic overload, the operation starts on the caller's context
                // without Task.Run.
                await fetchOperation(token);
            }
            catch (Exception ex)
            {
                result.Error = ex;
            }

            return result;
        }

        /// <summary>
        /// Returns true with output when the response is handled; false lets GetResult map the
        /// status code to an exception.
        /// </summary>
        protected delegate bool TryGetResultFunc<T>(HttpResponseMessage response, JsonTextReader json, out T output);
    }
}
