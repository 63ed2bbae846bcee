/*
 * Wraps one DiaperChange for display in the untracked-changes list. It shows the change's time in
 * local time and carries a selection flag that raises change notifications;
 * UntrackedChangesViewModel keeps only one item selected.
 */
using Lucy.Core.CI.Models;
using Lucy.Core.Common.Utilities;
using MvvmCross.ViewModels;

namespace Lucy.Core.CI.ViewModels.UntrackedChanges
{
    public class UntrackedChangeItem : MvxNotifyPropertyChanged
    {
        private bool _isSelected;

        public UntrackedChangeItem(DiaperChange diaperChange)
        {
            Model = diaperChange;
        }

        internal DiaperChange Model { get; }

        /// <summary>
        /// Shows only the time of day of the timestamp, converted to local time.
        /// </summary>
        public string DateText => LucyFormat.Compose(LucyFormat.Time, Model.Timestamp.ToLocalTime());

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
