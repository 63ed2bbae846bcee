/*
 * Selection-list entry for pharmacy pickers; the constructor sets title and selected state and can
 * mark it as the all option.
 */
using Lucy.Core.Common.Models;

namespace Lucy.Core.ViewModels.Help.PharmacyLocator
{
    public class PharmacySelectionItem : SelectionListItem
    {
        internal bool IsAllOption { get; }

        public PharmacySelectionItem(string title, bool selected = false, bool isAll = false)
        {
            Title = title;
            Selected = selected;
            IsAllOption = isAll;
        }
    }
}
