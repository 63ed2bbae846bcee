/*
 * Carries no data: receivers learn only that the transmitter was updated, and who sent it.
 */
using MvvmCross.Plugin.Messenger;

namespace Lucy.Core.CI.Messages
{
    public class TransmitterUpdatedMessage : MvxMessage
    {
        public TransmitterUpdatedMessage(object sender)
            : base(sender)
        {
        }
    }
}
