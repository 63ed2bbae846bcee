/*
 * Logs the body of each outgoing HTTP request and of its response at debug level, as a delegating
 * handler in an HttpClient pipeline. SendAsync reads the request content before passing the
 * request to the inner handler, then reads the response content once that handler returns. Both
 * bodies go through Truncate and then Indent, so long bodies are cut and every line of a body gets
 * a marker prefix in the log.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Braritra.Shared.Logging;

namespace Braritra.Shared.Rest.Handlers
{
    /// <summary>
    /// Debug logging HTTP request/response pairs.
    /// </summary>
    internal class DebugHandler : DelegatingHandler
    {
        private readonly ILogService _logService;

        /// <summary>
        /// Cap on logged body length, in characters, so large payloads do not flood the debug log.
        /// </summary>
        private const int MaxLoggedCharacters = 8192;

        public DebugHandler(ILogService logService)
        {
            _logService = logService;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Only the last path segment is logged. For a path ending in "/users/42" this is "42".
            var endpoint = request.RequestUri.Segments.Last();

            // Requests without a body, such as typical GETs, log nothing here, but their response
            // is still logged below.
            if (request.Content != null)
            {
                string requestContent = await request.Content.ReadAsStringAsync();
                requestContent = Indent(Truncate(requestContent));
                _logService.Debug($"HTTP {request.Method} {endpoint} request content: {requestContent}");
            }

            HttpResponseMessage response = await base.SendAsync(request, cancellationToken);

            string responseContent = await response.Content.ReadAsStringAsync();
            responseContent = Indent(Truncate(responseContent));
            _logService.Debug($"HTTP {request.Method} {endpoint} response content: {responseContent}");

            return response;
        }

        private string Truncate(string content)
        {
            if (string.IsNullOrEmpty(content))
                return content;

            if (content.Length > MaxLoggedCharacters)
                return "\n" + content.Substring(0, MaxLoggedCharacters) + "... [truncated]";

            // The leading newline puts the body on its own log line. Indent then turns it into
            // "\n--> ", so "a\nb" is logged as "\n--> a\n--> b".
            return "\n" + content;
        }

        private string Indent(string content)
        {
            return content.Replace("\n", "\n--> ");
        }
    }
}
