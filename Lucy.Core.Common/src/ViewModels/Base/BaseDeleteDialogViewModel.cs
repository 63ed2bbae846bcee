/*
 * Base for a modal that shows one list item and lets the user delete it, switch to editing it, or
 * dismiss it. Prepare must run first: it stores the item and copies its text, name and date into
 * the bound properties. Each command closes the modal with a ModalResult that carries the close
 * type and the stored item. Only deletion waits for a server call, and it closes the modal only
 * after that call succeeds.
 */
using System;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Braritra.Shared.Models;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Models.Presentation;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Lucy.Core.Common.ViewModels.Base
{
    public abstract class BaseDeleteDialogViewModel<T, TModel> : BaseViewModel, IMvxViewModel<T, ModalResult>
        where T : BaseListItem<TModel>
        where TModel : BaseItemModel
    {
        /// <summary>
        /// Set only by Prepare; every command reads it, so it is null until Prepare has run.
        /// </summary>
        private T _item;
        protected abstract string SnackbarMessage { get; }

        protected BaseDeleteDialogViewModel()
        {
            PrimaryCommand = new MvxAsyncCommand(OnPrimaryAsync);
            DeleteCommand = new MvxAsyncCommand(OnDeleteAsync);
            CloseCommand = new MvxAsyncCommand(OnCloseAsync);
        }

        /// <summary>
        /// Subclasses send the delete request for the item; the response goes to
        /// HandleRequestAsync.
        /// </summary>
        protected abstract Task<ResponseData> DeleteItem(T item);

        protected virtual void TrackDeleteEvent(T item) => AnalyticsHelper.TrackCrudEvent(item, CrudAction.Deleted, item.Id);

        private async Task OnDeleteAsync()
        {
            // The analytics event and the close happen only when HandleRequestAsync returns true;
            // otherwise the dialog stays open.
            if (await HandleRequestAsync(DeleteItem(_item)))
            {
                TrackDeleteEvent(_item);
                // Only the delete result carries SnackbarMessage; the edit and cancel results pass
                // a null message.
                await ReturnResult(ModalCloseType.Delete, SnackbarMessage);
            }
        }

        private Task OnPrimaryAsync()
        {
            return ReturnResult(ModalCloseType.Edit);
        }

        public override bool ModalPresentation => true;

        public MvxAsyncCommand PrimaryCommand { get; }
        public MvxAsyncCommand DeleteCommand { get; }
        public MvxAsyncCommand CloseCommand { get; }

        public string Name { get; protected set; }
        /// <summary>
        /// Unlike Name and Text, subclasses cannot change Date after Prepare copies it from
        /// DateText.
        /// </summary>
        public string Date { get; private set; }
        public string Text { get; protected set; }

        public virtual void Prepare(T parameter)
        {
            _item = parameter;
            Text = _item.Text;
            Name = _item.Name;
            Date = _item.DateText;
        }

        private Task OnCloseAsync() => ReturnResult(ModalCloseType.Cancel);

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        /// <summary>
        /// This method handles the case when the app is closed during the bottom sheet is open.
        /// View is closed bu the Dispatcher is still trying to execute the task which result is supposed to be send to PickerViewModel.
        /// Following code cancels the task.
        /// </summary>
        /// <param name="viewFinishing"></param>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            // Cancellation is skipped when the view is not finishing or the result has already
            // been set, so a delivered result is never replaced.
            if (viewFinishing && CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted)
            {
                CloseCompletionSource?.TrySetCanceled();
            }

            base.ViewDestroy(viewFinishing);
        }

        private Task ReturnResult(ModalCloseType type, string message = null)
        {
            return NavigationService.Close(this, new ModalResult(type, message, _item));
        }
    }
}
