using System;

namespace Braritra.Shared.Utilities
{
    /// <summary>
    /// A flag that is set until the object returned by <see cref="Set"/> is disposed.
    /// </summary>
    public class DisposableFlag
    {
        public bool IsSet { get; private set; }

        /// <summary>
        /// Flags are not counted: disposing any object returned here clears the flag, even if
        /// another object from an earlier call is still undisposed.
        /// </summary>
        public IDisposable Set()
        {
            IsSet = true;
            return new Reset(this);
        }

        /// <summary>
        /// Holds the owning flag so that disposing it clears that flag. Disposing it twice just
        /// clears it again.
        /// </summary>
        private class Reset : IDisposable
        {
            private readonly DisposableFlag _flag;

            public Reset(DisposableFlag flag)
            {
                _flag = flag;
            }

            public void Dispose()
            {
                _flag.IsSet = false;
            }
        }
    }
}
