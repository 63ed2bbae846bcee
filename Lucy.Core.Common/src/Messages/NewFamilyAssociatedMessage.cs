/*
 * Messenger message that carries nothing but the sender; subscribers act on arrival.
 */
using MvvmCross.Plugin.Messenger;

namespace Lucy.Core.Common.Messages
{
    public class NewFamilyAssociatedMessage : MvxMessage
    {
        public NewFamilyAssociatedMessage(object sender)
            : base(sender)
        {
        }
    }
}
