/*
 * Holds a titled, described list of reminder items; a section with a null or empty title reports
 * itself as not visible.
 */
using MvvmCross.ViewModels;

namespace Lucy.Core.ViewModels.Reminders
{
    public class RemindersSection : MvxObservableCollection<RemindersItem>
    {
        public string Title { get; }
        public string Description { get; }
        public bool Visible => !string.IsNullOrEmpty(Title);
        public bool BigTitle { get; }

        public RemindersSection(string title = null, string description = null, bool bigTitle = false)
        {
            Title = title;
            Description = description;
            BigTitle = bigTitle;
        }
    }
}
