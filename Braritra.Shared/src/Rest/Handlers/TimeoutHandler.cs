/*
 * Applies a per-request timeout by linking a new cancellation source to the caller's token and
 * cancelling it after DefaultTimeout. If DefaultTimeout is infinite, the caller's token passes
 * through unchanged. The linked source is disposed once the inner send completes.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Braritra.Shared.Rest.Handlers
{
    public class TimeoutHandler : DelegatingHandler
    {
        public TimeSpan DefaultTimeout { get; set; } = TimeSpan.FromSeconds(100);

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // GetCancellationTokenSource may return null; a using declaration on null simply skips
            // disposal.
            using var cts = GetCancellationTokenSource(request, cancellationToken);
            return await base.SendAsync(request, (cts != null) ? cts.Token : cancellationToken);
        }

        private CancellationTokenSource GetCancellationTokenSource(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var timeout = DefaultTimeout;
            if (timeout == Timeout.InfiniteTimeSpan)
                return null;

            var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            cts.CancelAfter(timeout);

            return cts;
        }
    }
}
