/*
 * Reports a diaper change create, update or delete with its old and new versions, and turns one
 * flag's before-and-after values into a change of a count.
 */
using System;
using Braritra.Shared.Models;
using Lucy.Core.Common.Messages;
using Lucy.Core.CI.Models;

namespace Lucy.Core.CI.Messages
{
    public class DiaperChangeCrudMessage : BaseDiffCrudMessage<DiaperChange>
    {
        public DiaperChangeCrudMessage(object sender, DiaperChange payload, DiaperChange oldPayload, CrudAction action)
            : base(sender, payload, oldPayload, action)
        {

        }

        /// <summary>
        /// Returns 1 when the callback goes from false on OldPayload to true on Payload, -1 for the
        /// reverse, and 0 when both agree; for example, Leakage false then true gives 1.
        /// </summary>
        public override int CalculateDiff(Func<DiaperChange, bool> propertyCallback)
        {
            if (!propertyCallback.Invoke(OldPayload) && propertyCallback.Invoke(Payload))
            {
                // increment
                return 1;
            }

            if (propertyCallback.Invoke(OldPayload) && !propertyCallback.Invoke(Payload))
            {
                // decrement
                return -1;
            }

            return 0;
        }
    }
}
