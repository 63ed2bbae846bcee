/*
 * Publishes a ConnectivityChangedMessage through the MvvmCross messenger when the platform reports
 * a network access level that differs from the last one seen. IsReachable reports whether internet
 * access is available right now.
 */
using System;
using MvvmCross.Plugin.Messenger;
using Lucy.Core.Common.Messages;
using Xamarin.Essentials;

namespace Lucy.Core.Common.Services.Network
{
    public class NetworkConnectivityService : INetworkConnectivityService
    {
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Static, so all instances share it: when one change event reaches several instances, the
        /// first handler updates it and the others see an equal value and publish nothing.
        /// </summary>
        private static NetworkAccess _lastNetworkAccess;

        public NetworkConnectivityService(IMvxMessenger messenger)
        {
            _messenger = messenger;
            // Subscribes in the constructor, so each instance starts tracking changes as soon as
            // it is built.
            Connectivity.ConnectivityChanged += ConnectivityChanged;
        }

        public bool IsReachable => Connectivity.NetworkAccess == NetworkAccess.Internet;

        private void ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            var current = e.NetworkAccess;

            if (current.Equals(_lastNetworkAccess))
                return;

            _lastNetworkAccess = current;
            _messenger.Publish(new ConnectivityChangedMessage(this, current));
        }
    }
}
