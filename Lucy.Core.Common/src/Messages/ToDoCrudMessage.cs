/*
 * Change message for to-do items that also holds the item's previous state, so a count can be
 * adjusted from the difference.
 */
using System;
using Braritra.Shared.Models;
using Lucy.Core.Common.Models;

namespace Lucy.Core.Common.Messages
{
    public class ToDoCrudMessage : BaseDiffCrudMessage<ToDoModel>
    {
        public ToDoCrudMessage(object sender, ToDoModel payload, ToDoModel oldPayload, CrudAction action)
            : base(sender, payload, oldPayload, action)
        {
        }

        public override int CalculateDiff(Func<ToDoModel, bool> propertyCallback)
        {
            var before = OldPayload != null && propertyCallback(OldPayload);
            var after = Payload != null && propertyCallback(Payload);
            // Null on either side counts as not matching. Example: matched before but not after
            // gives -1; matched on both sides gives 0; no old payload and a matching new one gives
            // 1.
            return before == after ? 0 : after ? 1 : -1;
        }
    }
}
