// Stand-in for Xamarin.Essentials (not served by NuGet here): network state, which the host sets to play the network going down or up.
using System;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4,
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        internal ConnectivityChangedEventArgs(NetworkAccess networkAccess)
        {
            NetworkAccess = networkAccess;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        private static readonly object _lock = new object();
        private static NetworkAccess _networkAccess = NetworkAccess.Internet;

        /// <summary>Starts as Internet.</summary>
        public static NetworkAccess NetworkAccess
        {
            get
            {
                lock (_lock)
                {
                    return _networkAccess;
                }
            }
        }

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>For the host: sets the network state and raises ConnectivityChanged (synchronously) if it changed.</summary>
        public static void SetNetworkAccess(NetworkAccess access)
        {
            lock (_lock)
            {
                if (_networkAccess == access)
                {
                    return;
                }

                _networkAccess = access;
            }

            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }
}
