/*
 * Messenger message carrying a LastUpdatedTimestamps value from the sender to subscribers, stored
 * as given.
 */
using Lucy.Core.Common.Models;
using MvvmCross.Plugin.Messenger;

namespace Lucy.Core.Common.Messages
{
    public class TimestampsFetchedMessage : MvxMessage
    {
        public TimestampsFetchedMessage(object sender, LastUpdatedTimestamps timestamps)
            : base(sender)
        {
            Timestamps = timestamps;
        }

        public LastUpdatedTimestamps Timestamps { get; }
    }
}
