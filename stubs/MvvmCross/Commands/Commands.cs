// Stand-in for MvvmCross (not served by NuGet here): ICommand implementations (synchronous and async, no concurrent runs).
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        /// <summary>Raises ICommand.CanExecuteChanged (synchronously, on the calling thread).</summary>
        void RaiseCanExecuteChanged();
    }

    public interface IMvxCommand<T> : IMvxCommand
    {
        void Execute(T parameter);

        bool CanExecute(T parameter);
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        /// <summary>Runs the command and completes when it has finished; does nothing if CanExecute is false.</summary>
        Task ExecuteAsync(object parameter = null);
    }

    /// <summary>Shared CanExecuteChanged plumbing.</summary>
    public abstract class MvxCommandBase
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        private protected static T ConvertParameter<T>(object parameter)
        {
            return parameter == null ? default : (T)parameter;
        }
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Action _execute;

        public MvxCommand(Action execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand<T>
    {
        private readonly Action<T> _execute;

        public MvxCommand(Action<T> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public bool CanExecute(T parameter)
        {
            return true;
        }

        public void Execute(T parameter)
        {
            _execute(parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return true;
        }

        void ICommand.Execute(object parameter)
        {
            Execute(ConvertParameter<T>(parameter));
        }
    }

    /// <summary>
    /// Async command core. Unless concurrent runs are allowed, CanExecute is false while it runs and a second
    /// Execute is ignored; CanExecuteChanged is raised when a run starts and when it ends. When the canExecute
    /// function says no, Execute and ExecuteAsync do nothing. Exceptions come out of ExecuteAsync; Execute is
    /// fire-and-forget (async void), so an exception there is rethrown on the caller's context: hosts should
    /// prefer ExecuteAsync.
    /// </summary>
    public abstract class MvxAsyncCommandBase : MvxCommandBase
    {
        private readonly bool _allowConcurrentExecutions;
        private int _runningCount;

        protected MvxAsyncCommandBase(bool allowConcurrentExecutions)
        {
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        public bool CanExecute(object parameter)
        {
            return (_allowConcurrentExecutions || Volatile.Read(ref _runningCount) == 0) && CanExecuteImpl(parameter);
        }

        public async void Execute(object parameter)
        {
            await ExecuteAsync(parameter);
        }

        public async Task ExecuteAsync(object parameter = null)
        {
            if (!CanExecuteImpl(parameter))
            {
                return;
            }

            if (_allowConcurrentExecutions)
            {
                Interlocked.Increment(ref _runningCount);
            }
            else if (Interlocked.CompareExchange(ref _runningCount, 1, 0) != 0)
            {
                return;
            }

            RaiseCanExecuteChanged();
            try
            {
                await ExecuteImpl(parameter);
            }
            finally
            {
                Interlocked.Decrement(ref _runningCount);
                RaiseCanExecuteChanged();
            }
        }

        protected abstract bool CanExecuteImpl(object parameter);

        protected abstract Task ExecuteImpl(object parameter);
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase, IMvxAsyncCommand
    {
        private readonly Func<CancellationToken, Task> _execute;
        private readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : this(WithoutToken(execute), canExecute, allowConcurrentExecutions)
        {
        }

        /// <summary>
        /// For `new MvxAsyncCommand(_ => ...)` (Lucy.Core NoteItem). Nothing here cancels a run, so the token
        /// is CancellationToken.None.
        /// </summary>
        public MvxAsyncCommand(Func<CancellationToken, Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        protected override bool CanExecuteImpl(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        protected override Task ExecuteImpl(object parameter)
        {
            // The token is always CancellationToken.None in this stub, unlike MvvmCross, whose
            // async command passes a token that its Cancel method cancels.
            return _execute(CancellationToken.None);
        }

        private static Func<CancellationToken, Task> WithoutToken(Func<Task> execute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            return _ => execute();
        }
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase, IMvxAsyncCommand, IMvxCommand<T>
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(T parameter)
        {
            return CanExecute((object)parameter);
        }

        public void Execute(T parameter)
        {
            Execute((object)parameter);
        }

        protected override bool CanExecuteImpl(object parameter)
        {
            return _canExecute == null || _canExecute(ConvertParameter<T>(parameter));
        }

        protected override Task ExecuteImpl(object parameter)
        {
            return _execute(ConvertParameter<T>(parameter));
        }
    }
}
