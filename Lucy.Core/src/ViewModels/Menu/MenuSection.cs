/*
 * Groups menu entries under a heading with an image flag, storing the params array itself as
 * Items, so the list has a fixed size.
 */
using System.Collections.Generic;

namespace Lucy.Core.ViewModels.Menu
{
    public class MenuSection
    {
        public string Title { get; }
        public bool HasImage { get; }
        public IList<MenuItem> Items { get; }

        public MenuSection(string title, bool hasImage, params MenuItem[] items)
        {
            Title = title;
            HasImage = hasImage;
            Items = items;
        }
    }
}
