// Part of the console host that plays the phone for the Lucy core: the phone's main thread, on which MvvmCross runs
// the view models (the commands typed, the app start, and the continuations of what they await).
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Lucy.Host
{
    /// <summary>
    /// One thread that runs the work posted to it, one item after another. Stopped, it drops what is still queued.
    /// It also counts the app's requests in flight (the network handler's), to tell when the app has settled.
    /// </summary>
    public sealed class MainThread : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Work, object State)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly Thread _thread;
        private readonly Action<Exception> _unhandled;
        private volatile bool _stopped;
        private int _busy;
        private int _activity;

        public MainThread(Action<Exception> unhandled)
        {
            _unhandled = unhandled;
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        private bool IsCurrent => Thread.CurrentThread == _thread;

        public bool IsStopped => _stopped;

        public override void Post(SendOrPostCallback d, object state)
        {
            if (!_stopped)
            {
                Begin();
                _queue.Add((d, state));
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }

            InvokeAsync(() =>
            {
                d(state);
                return true;
            }).GetAwaiter().GetResult();
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        /// <summary>
        /// Runs the work on the main thread and completes with it.
        /// </summary>
        public Task<T> InvokeAsync<T>(Func<Task<T>> work)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async _ =>
            {
                try
                {
                    done.SetResult(await work());
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            }, null);
            return done.Task;
        }

        public Task InvokeAsync(Func<Task> work)
        {
            return InvokeAsync(async () =>
            {
                await work();
                return true;
            });
        }

        public Task<T> InvokeAsync<T>(Func<T> work)
        {
            return InvokeAsync(() => Task.FromResult(work()));
        }

        /// <summary>
        /// A piece of the app's work starts (a request goes out); End when it is over.
        /// </summary>
        public void Begin()
        {
            Interlocked.Increment(ref _busy);
            Interlocked.Increment(ref _activity);
        }

        public void End()
        {
            Interlocked.Decrement(ref _busy);
        }

        /// <summary>
        /// Completes when the app has settled: nothing queued or running here and no request in flight, for a moment.
        /// </summary>
        public async Task SettledAsync()
        {
            while (true)
            {
                var activity = Volatile.Read(ref _activity);
                var idle = Volatile.Read(ref _busy) == 0;
                await Task.Delay(50);
                if (idle && Volatile.Read(ref _busy) == 0 && Volatile.Read(ref _activity) == activity)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// The app ends: what is still queued never runs.
        /// </summary>
        public void Stop()
        {
            _stopped = true;
            _queue.Add((_ => { }, null));
        }

        private void Run()
        {
            SetSynchronizationContext(this);
            while (!_stopped)
            {
                var (work, state) = _queue.Take();
                if (_stopped)
                {
                    break;
                }

                try
                {
                    work(state);
                }
                catch (Exception ex)
                {
                    // An exception that nothing awaits (an async void's): the phone would crash; the console says so.
                    _unhandled(ex);
                }
                finally
                {
                    End();
                }
            }
        }
    }
}
