using Braritra.Shared.Models;
using MvvmCross.Plugin.Messenger;

namespace Lucy.Core.Common.Messages
{
    /// <summary>
    /// Tells the screens that an item was created, updated, deleted or restored.
    /// </summary>
    public abstract class BaseCrudMessage<T> : MvxMessage
    {
        /// <summary>
        /// Payload and action are set only here. The message is read-only afterwards.
        /// </summary>
        protected BaseCrudMessage(object sender, T payload, CrudAction action)
            : base(sender)
        {
            Payload = payload;
            Action = action;
        }

        public T Payload { get; }

        public CrudAction Action { get; }
    }
}
