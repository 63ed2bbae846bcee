/*
 * Row model for sectioned lists: an id, a title, where the row sits in its section, and the
 * command run when it is tapped. The section flags are derived from Placement on each read.
 */
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Lucy.Core.Common.ViewModels.Base
{
    public class BaseItem : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Id of the item, should be human readable (e.g. LanguageMenu.BelgiumFrench)
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Item title, for list item it contains title and detail.
        /// </summary>
        public string Title { get; }
        /// <summary>
        /// FirstAndLast counts as both first and last, as for a section with a single row, so it
        /// sets both flags.
        /// </summary>
        public bool IsFirstInSection => Placement == ItemPlacement.First || Placement == ItemPlacement.FirstAndLast;
        public bool IsLastInSection => Placement == ItemPlacement.Last || Placement == ItemPlacement.FirstAndLast;
        public ItemPlacement Placement { get; }
        public IMvxAsyncCommand ItemTapCommand { get; }

        public BaseItem(string id, string title, ItemPlacement placement, IMvxAsyncCommand tapCommand)
        {
            Id = id;
            Title = title;
            Placement = placement;
            ItemTapCommand = tapCommand;
        }

        /// <summary>
        /// Wraps a parameterless async action in a command.
        /// </summary>
        public BaseItem(string id, string title, ItemPlacement placement, System.Func<System.Threading.Tasks.Task> action) 
            : this(id, title, placement, new MvxAsyncCommand(action))
        {
        }

        /// <summary>
        /// The handler receives the tapped item itself, so one shared handler can tell which row
        /// was tapped.
        /// </summary>
        public BaseItem(string id, string title, ItemPlacement placement, System.Func<BaseItem, System.Threading.Tasks.Task> action)
        {
            Id = id;
            Title = title;
            Placement = placement;
            // The lambda captures this, so the command always passes this instance to the action.
            ItemTapCommand = new MvxAsyncCommand(() => action(this));
        }
    }
}
