/*
 * Wraps a NoteModel as a bindable notebook row that holds its vote count, upvote state and
 * expansion flags, each raising change notifications through SetProperty. Voting goes to a
 * callback supplied by the owner, which receives this item. The owner stores its pending request
 * in CurrentVoteTask and later calls SetVoteIfNeeded to match the shown state to the vote that
 * succeeded.
 */
using System;
using System.Threading.Tasks;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Utilities;
using Lucy.Core.Common.ViewModels.Base;
using MvvmCross.Commands;

namespace Lucy.Core.ViewModels.Notebook.Items
{
    public class NoteItem : BaseListItem<NoteModel>, INotebookItem
    {
        private int _votes;
        private bool _isUpvoted;
        private bool _isExpanded;
        private bool _canExpand;
        private bool _needsUpdate;

        public NoteItem(NoteModel notebookItem, Func<NoteItem, Task> changeVoteCommand,
            Lucy.Core.Common.Services.Localization.Localization.Notebook localization) : base(notebookItem)
        {
            Votes = notebookItem.VoteCount;
            IsUpvoted = notebookItem.HasUserVoted;
            // The command ignores its parameter and passes this item to the callback, so the view
            // need not supply the note.
            ChangeVoteCommand = new MvxAsyncCommand(_ => changeVoteCommand(this));
            Localization = localization;
        }

        /// <summary>
        /// Holds the latest vote request for this note; NotebookViewModel applies a finished
        /// request only while it is still the value stored here.
        /// </summary>
        internal Task<VoteType> CurrentVoteTask { get; set; }

        public int Votes
        {
            get => _votes;
            set => SetProperty(ref _votes, value);
        }

        public bool IsUpvoted
        {
            get => _isUpvoted;
            set => SetProperty(ref _isUpvoted, value);
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        public bool CanExpand
        {
            get => _canExpand;
            set => SetProperty(ref _canExpand, value);
        }
        
        public bool NeedsUpdate
        {
            get => _needsUpdate;
            set => SetProperty(ref _needsUpdate, value);
        }

        public MvxAsyncCommand ChangeVoteCommand { get; }
        /// <summary>
        /// The stored creation time is converted to local time; section matching and DateText both
        /// use this converted value.
        /// </summary>
        public DateTime Date => Item.CreatedDateTime.ToLocalTime();

        /// <summary>
        /// The owner sees the localized "you" text instead of their own display name.
        /// </summary>
        public override string Name => IsOwner ? Localization.You : Item.UserDisplayName;

        public string Initials => UsernameInitialsHelper.GetInitials(Item.UserDisplayName);

        public override string DateText => LucyFormat.Compose(LucyFormat.DateTime, Date);

        public Lucy.Core.Common.Services.Localization.Localization.Notebook Localization { get; }

        public Note GetDto()
        {
            if (Item == null)
                throw new ArgumentNullException(nameof(NoteModel));

            // Only the id and the text go into the DTO that delete, vote and restore calls send.
            return new Note(Item.Id, Item.Text);
        }

        public void UpdateItem(NoteModel model)
        {
            Item.Text = model.Text;

            Text = model.Text;

            CanExpand = false;
            // Setting true and then false raises two change notifications in a row, which a bound
            // view can react to; the flag itself ends as false.
            NeedsUpdate = true;
            NeedsUpdate = false;
        }

        internal void SetVoteIfNeeded(VoteType type)
        {
            // State changes only when the shown state disagrees with the type; e.g. with Votes 5
            // and IsUpvoted false, Up gives 6 and true, and a second Up changes nothing.
            switch (type)
            {
                case VoteType.Up when IsUpvoted == false:
                    IsUpvoted = true;
                    Votes++;
                    break;
                case VoteType.Down when IsUpvoted:
                    IsUpvoted = false;
                    Votes--;
                    break;
            }
        }
    }
}
