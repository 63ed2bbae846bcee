/*
 * Messenger message that carries only its sender; arrival alone matters.
 */
using MvvmCross.Plugin.Messenger;

namespace Lucy.Core.Common.Messages
{
    public class UsernameChangedMessage : MvxMessage
    {
        public UsernameChangedMessage(object sender)
            : base(sender)
        {
        }
    }
}
