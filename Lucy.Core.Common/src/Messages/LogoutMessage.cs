/*
 * Messenger message holding only its sender; its arrival is the signal.
 */
using MvvmCross.Plugin.Messenger;

namespace Lucy.Core.Common.Messages
{
    public class LogoutMessage : MvxMessage
    {
        public LogoutMessage(object sender)
            : base(sender)
        {
        }
    }
}
