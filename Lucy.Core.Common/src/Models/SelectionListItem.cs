/*
 * Base for entries in a selection list; Id defaults to Title, and subclasses may override it or
 * extend ClearSelections.
 */
namespace Lucy.Core.Common.Models
{
    public abstract class SelectionListItem
    {
        public string Title { get; set; }

        public bool Selected { get; set; }

        public bool IsDefault { get; set; }

        public virtual string Id => Title;

        public virtual void ClearSelections()
        {
            Selected = false;
        }
    }
}
