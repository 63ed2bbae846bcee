/*
 * Holds one home-screen category entry. Its type and title are fixed at construction, and only the
 * subtitle can change afterwards, which notifies bound views.
 */
using MvvmCross.ViewModels;

namespace Lucy.Core.ViewModels.Home
{
    public class CategoryItem : MvxNotifyPropertyChanged
    {
        public CategoryItem(CategoryType categoryType, string title, string subtitle)
        {
            CategoryType = categoryType;
            Title = title;
            Subtitle = subtitle;
        }

        public CategoryType CategoryType { get; }

        public string Title { get; }

        public string Subtitle { get; private set; }

        /// <summary>
        /// The Id is the enum member's name, so each category type has a distinct Id.
        /// </summary>
        public string Id => CategoryType.ToString();

        public void UpdateSubtitle(string newSubtitle)
        {
            Subtitle = newSubtitle;
            RaisePropertyChanged(nameof(Subtitle));
        }
    }
}
