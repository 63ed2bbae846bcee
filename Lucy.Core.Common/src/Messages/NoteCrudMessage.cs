/*
 * Change message for a Note, carrying the note and its CrudAction; it adds nothing to
 * BaseCrudMessage.
 */
using Braritra.Shared.Models;
using Lucy.Core.Common.Models;

namespace Lucy.Core.Common.Messages
{
    public class NoteCrudMessage : BaseCrudMessage<Note>
    {
        public NoteCrudMessage(object sender, Note payload, CrudAction action)
            : base(sender, payload, action)
        {
        }
    }
}
