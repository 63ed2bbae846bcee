/*
 * Messenger message with no payload; subscribers respond to its arrival.
 */
using MvvmCross.Plugin.Messenger;

namespace Lucy.Core.Common.Messages
{
    public class RefreshHomePageMessage : MvxMessage
    {
        public RefreshHomePageMessage(object sender)
            : base(sender)
        {
        }
    }
}
