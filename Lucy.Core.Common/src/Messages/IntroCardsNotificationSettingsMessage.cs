/*
 * Messenger message with no data beyond its sender; subscribers react to its arrival alone.
 */
using MvvmCross.Plugin.Messenger;

namespace Lucy.Core.Common.Messages
{
    public class IntroCardsNotificationSettingsMessage : MvxMessage
    {
        public IntroCardsNotificationSettingsMessage(object sender)
            : base(sender)
        {
        }
    }
}
