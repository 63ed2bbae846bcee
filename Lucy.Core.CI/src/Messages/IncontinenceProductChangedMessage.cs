/*
 * Carries no data: receivers learn only that the incontinence product changed, and who sent it.
 */
using MvvmCross.Plugin.Messenger;

namespace Lucy.Core.CI.Messages
{
    public class IncontinenceProductChangedMessage : MvxMessage
    {
        public IncontinenceProductChangedMessage(object sender)
            : base(sender)
        {
        }
    }
}
