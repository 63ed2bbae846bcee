/*
 * Adds vote and avatar data to the shared item fields; building it from a Note creates an entry
 * owned by the current user, stamped with the current UTC time.
 */
using System;
using MvvmCross;
using Lucy.Core.Common.Security;

namespace Lucy.Core.Common.Models
{
    public class NoteModel : BaseItemModel
    {
        public NoteModel()
        {
        }

        public NoteModel(Note note)
        {
            this.Id = note.NoteId;
            // Resolved from the MvvmCross container; with no user or profile, the display name
            // stays null.
            this.UserDisplayName = Mvx.IoCProvider.Resolve<ISecurityManager>()?.User?.Profile?.DisplayName;
            this.CreatedDateTime = DateTime.UtcNow;
            this.Text = note.Text;
            this.IsItemOwner = true;

            // A new entry starts with no votes and no vote from the user.
            VoteCount = 0;
            HasUserVoted = false;
        }

        public int VoteCount { get; set; }

        public bool HasUserVoted { get; set; }

        public string AvatarUrl { get; set; }

    }
}
