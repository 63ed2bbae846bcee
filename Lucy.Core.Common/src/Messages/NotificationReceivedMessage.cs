/*
 * Messenger message carrying the NotificationType of a received notification to subscribers; the
 * type is fixed when the message is built.
 */
using Lucy.Core.Common.Models;
using MvvmCross.Plugin.Messenger;

namespace Lucy.Core.Common.Messages
{
    public class NotificationReceivedMessage : MvxMessage
    {
        public NotificationReceivedMessage(object sender, NotificationType notificationType)
            : base(sender)
        {
            NotificationType = notificationType;
        }

        public NotificationType NotificationType { get; }
    }
}
