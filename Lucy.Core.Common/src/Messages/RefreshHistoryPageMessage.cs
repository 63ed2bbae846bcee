/*
 * Messenger message with only a sender; receiving it is the whole signal.
 */
using MvvmCross.Plugin.Messenger;

namespace Lucy.Core.Common.Messages
{
    public class RefreshHistoryPageMessage : MvxMessage
    {
        public RefreshHistoryPageMessage(object sender)
            : base(sender)
        {
        }
    }
}
