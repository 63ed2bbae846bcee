using System;
using System.Threading.Tasks;

namespace Lucy.Core.Common.Utilities
{
    /// <summary>
    /// Runs the tasks it is given one after another, and tells how each one ended.
    /// </summary>
    public class QueuedTaskWorker<T>
    {
        private readonly object _lock = new object();
        private Task _queue = Task.CompletedTask;

        public event EventHandler<QueuedTaskResult<T>> TaskFinished;

        /// <summary>
        /// The returned task ends after this task and its TaskFinished have run.
        /// </summary>
        public Task Start(Func<Task<T>> task)
        {
            // The lock makes each task chain on the last one queued, so tasks started together
            // still run in the order of Start.
            lock (_lock)
            {
                _queue = RunAfter(_queue, task);
                return _queue;
            }
        }

        /// <summary>
        /// Runs the task once the one before it has ended, on the caller's thread (the main thread), where TaskFinished is raised too.
        /// </summary>
        private async Task RunAfter(Task previous, Func<Task<T>> task)
        {
            // The task's exception is caught below and passed on in TaskFinished, so it does not
            // stop the tasks queued after it.
            await previous;
            QueuedTaskResult<T> result;
            try
            {
                result = new QueuedTaskResult<T>(await task(), null);
            }
            catch (Exception ex)
            {
                result = new QueuedTaskResult<T>(default, ex);
            }

            TaskFinished?.Invoke(this, result);
        }
    }
}
