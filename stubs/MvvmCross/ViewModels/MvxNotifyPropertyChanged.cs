// Stand-in for MvvmCross (not served by NuGet here): INotifyPropertyChanged base with SetProperty and RaisePropertyChanged.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Logging;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// Raises PropertyChanged synchronously on the calling thread. An exception thrown by a handler is
    /// reported on stderr and swallowed, so the other handlers and the caller carry on.
    /// </summary>
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Assigns and raises PropertyChanged when the value differs; returns whether it changed.</summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        public virtual Task RaisePropertyChanged([CallerMemberName] string whichProperty = "")
        {
            Raise(new PropertyChangedEventArgs(whichProperty));
            return Task.CompletedTask;
        }

        /// <summary>RaisePropertyChanged(() => Property): the name comes from the expression.</summary>
        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }

            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            if (!(body is MemberExpression member))
            {
                throw new ArgumentException("The expression must be a property access, like () => Property.", nameof(property));
            }

            return RaisePropertyChanged(member.Member.Name);
        }

        /// <summary>Raises PropertyChanged with an empty name, which means "every property".</summary>
        public virtual Task RaiseAllPropertiesChanged()
        {
            Raise(new PropertyChangedEventArgs(string.Empty));
            return Task.CompletedTask;
        }

        private void Raise(PropertyChangedEventArgs args)
        {
            var handlers = PropertyChanged;
            if (handlers == null)
            {
                return;
            }

            foreach (PropertyChangedEventHandler handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(this, args);
                }
                catch (Exception exception)
                {
                    MvxLog.Warn(exception, $"PropertyChanged handler for '{args.PropertyName}' on {GetType().Name} threw");
                }
            }
        }
    }
}
