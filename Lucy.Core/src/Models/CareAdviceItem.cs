/*
 * Immutable care-advice entry whose values are fixed in the constructor; it derives from
 * MvvmCross's property-change base class.
 */
using MvvmCross.ViewModels;

namespace Lucy.Core.Models
{
    public class CareAdviceItem : MvxNotifyPropertyChanged
    {
        public CareAdviceItemType Type { get; }
        /// <summary>
        /// The Id is the enum member's name, for example CareAdviceItemType.Guidebook gives
        /// "Guidebook".
        /// </summary>
        public string Id => Type.ToString();
        public string Title { get; }
        public string Description { get; }
        public string Url { get; }

        public CareAdviceItem(CareAdviceItemType type, string title, string description, string url)
        {
            Type = type;
            Title = title;
            Description = description;
            Url = url;
        }
    }
}
