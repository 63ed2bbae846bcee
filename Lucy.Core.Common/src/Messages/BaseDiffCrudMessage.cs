using System;
using Braritra.Shared.Models;

namespace Lucy.Core.Common.Messages
{
    /// <summary>
    /// A change message that also carries the item as it was before the change.
    /// </summary>
    public abstract class BaseDiffCrudMessage<T> : BaseCrudMessage<T>
    {
        /// <summary>
        /// Adds the item as it was before the change, so a count can be adjusted.
        /// </summary>
        protected BaseDiffCrudMessage(object sender, T payload, T oldPayload, CrudAction action)
            : base(sender, payload, action)
        {
            OldPayload = oldPayload;
        }

        public T OldPayload { get; }

        /// <summary>
        /// How the change moves a count of the items that match <paramref name="propertyCallback"/>: 1, -1 or 0.
        /// </summary>
        public abstract int CalculateDiff(Func<T, bool> propertyCallback);
    }
}
