/*
 * Groups help items under an optional heading for a sectioned list.
 */
using System.Collections.Generic;

namespace Lucy.Core.Common.ViewModels.Help
{
    public class HelpSection
    {
        public string Title { get; }
        public IList<HelpItem> Items { get; }
        public bool HasTitle { get; }

        public HelpSection(string title, params HelpItem[] items)
        {
            Title = title;
            Items = items;
            // HasTitle is false for both null and empty titles.
            HasTitle = !string.IsNullOrEmpty(title);
        }
    }
}
