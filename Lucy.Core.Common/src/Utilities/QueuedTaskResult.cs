/*
 * Carries how a queued task ended: its result with a null exception, or default with the thrown
 * exception.
 */
using System;

namespace Lucy.Core.Common.Utilities
{
    public class QueuedTaskResult<T>
    {
        public QueuedTaskResult(T result, Exception exception)
        {
            Result = result;
            Exception = exception;
        }

        public T Result { get; }

        public Exception Exception { get; }
    }
}
