using System.Collections.Generic;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using System.Threading.Tasks;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.ViewModels.Base;

namespace Lucy.Core.Common.ViewModels
{
    public class PickerViewModel : BaseViewModel, IMvxViewModel<IEnumerable<SelectionListItem>, SelectionListItem>
    {
        public PickerViewModel()
        {
            ItemSelectedCommand = new MvxAsyncCommand<SelectionListItem>(OnItemSelectedAsync);
            // Closing without a choice returns null as the result.
            CloseCommand = new MvxAsyncCommand(() => CloseAsync(null));
        }

        Task CloseAsync(SelectionListItem item) =>
            NavigationService.Close(this, item);

        Task OnItemSelectedAsync(SelectionListItem item)
        {
            // Selection is matched by reference, so only the exact tapped instance ends up
            // selected. Items must already be set by Prepare, because the loop does not handle
            // null.
            foreach (var selectionListItem in Items)
                selectionListItem.Selected = ReferenceEquals(selectionListItem, item);

            return CloseAsync(item);
        }

        IEnumerable<SelectionListItem> _items;
        public IEnumerable<SelectionListItem> Items
        {
            get => _items;
            protected set => SetProperty(ref _items, value);
        }

        public MvxAsyncCommand<SelectionListItem> ItemSelectedCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        /// <summary>
        /// Items are taken from the navigation parameter as given. They are not copied.
        /// </summary>
        public virtual void Prepare(IEnumerable<SelectionListItem> parameter) => Items = parameter;

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        /// <summary>
        /// This method handles the case when the app is closed during the bottom sheet is open.
        /// View is closed bu the Dispatcher is still trying to execute the task which result is supposed to be send to PickerViewModel.
        /// Following code cancels the task.
        /// </summary>
        /// <param name="viewFinishing"></param>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            // Cancel only when the view is really finishing and the result is still pending.
            // TrySetCanceled does nothing if the task completed meanwhile.
            if (viewFinishing && CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted)
            {
                CloseCompletionSource?.TrySetCanceled();
            }

            base.ViewDestroy(viewFinishing);
        }
    }
}
