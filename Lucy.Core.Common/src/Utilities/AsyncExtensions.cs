/*
 * Turns a cancellation token into a task that moves to the canceled state once the token is
 * canceled, and otherwise never completes.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Lucy.Core.Common.Utilities
{
    public static class AsyncExtensions
    {
        public static Task WhenCanceled(this CancellationToken cancellationToken)
        {
            var cs = new TaskCompletionSource<bool>();
            cancellationToken.Register(s => ((TaskCompletionSource<bool>)s).SetCanceled(), cs);
            return cs.Task;
        }
    }
}
