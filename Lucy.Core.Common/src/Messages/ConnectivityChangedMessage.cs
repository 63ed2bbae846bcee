/*
 * Messenger message carrying a Xamarin.Essentials NetworkAccess value, set once by the
 * constructor, from the publishing sender to subscribers.
 */
using Xamarin.Essentials;
using MvvmCross.Plugin.Messenger;

namespace Lucy.Core.Common.Messages
{
    public class ConnectivityChangedMessage : MvxMessage
    {
        public ConnectivityChangedMessage(object sender, NetworkAccess networkAccess)
            : base(sender)
        {
            NetworkAccess = networkAccess;
        }

        public NetworkAccess NetworkAccess { get; }
    }
}
