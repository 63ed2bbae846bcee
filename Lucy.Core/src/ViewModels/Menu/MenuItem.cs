/*
 * Describes one tappable menu entry: its kind, a title and subtitle, and a command that runs the
 * given asynchronous action when the entry is tapped.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Commands;

namespace Lucy.Core.ViewModels.Menu
{
    public class MenuItem
    {
        public MenuItem(MenuItemType itemType, string title, string subtitle, Func<Task> action)
        {
            ItemType = itemType;
            Title = title;
            Subtitle = subtitle;
            ItemTapCommand = new MvxAsyncCommand(action);
        }

        /// <summary>
        /// Id is the enum member's name, so two items of the same kind share an Id.
        /// </summary>
        public string Id => ItemType.ToString();

        public MenuItemType ItemType { get; }

        public string Title { get; }

        public string Subtitle { get; }

        public IMvxAsyncCommand ItemTapCommand { get; }
    }
}
