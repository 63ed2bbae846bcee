/*
 * Base for modals that take user input and send a request built from it. The parameter arrives as
 * a ModalParameter, and subclasses unpack it in Prepare. The primary command calls SendRequest and
 * closes with a Success result and SuccessMessage only when the request reports true; otherwise
 * the modal stays open. Close always returns a Cancel result with no message.
 */
using System.Threading.Tasks;
using Lucy.Core.Common.Models.Presentation;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Lucy.Core.Common.ViewModels.Base
{
    public abstract class BaseInputModalViewModel<T> : BaseViewModel, IMvxViewModel<ModalParameter<T>, ModalResult> where T : class
    {
        protected readonly IMvxMessenger _messenger;
        private string _buttonText;
        /// <summary>
        /// Subclasses set this and IsEditMode, usually in Prepare; this base class reads neither.
        /// </summary>
        protected T EditedItem { get; set; }

        protected BaseInputModalViewModel(IMvxMessenger messenger)
        {
            _messenger = messenger;
            CloseCommand = new MvxAsyncCommand(OnCloseAsync);
            // Subclasses can disable the primary action by overriding CanExecutePrimaryCommand;
            // the command checks it again when RaiseCanExecuteChanged is called.
            PrimaryCommand = new MvxAsyncCommand(OnPrimaryAsync, () => CanExecutePrimaryCommand);
        }

        protected virtual Task OnCloseAsync() => ReturnResult(new ModalResult(ModalCloseType.Cancel, null));
        protected virtual bool CanExecutePrimaryCommand => true;

        protected abstract Task<bool> SendRequest();

        public bool IsEditMode { get; protected set; }
        public override bool ModalPresentation => true;
        private async Task OnPrimaryAsync()
        {
            if (await SendRequest())
            {
                // A false result from SendRequest skips this close, so the user can correct the
                // input and try again.
                await ReturnResult(new ModalResult(ModalCloseType.Success, SuccessMessage));
            }
        }

        public string ButtonText
        {
            get => _buttonText;
            // SetProperty raises a change notification only when the text differs, so bound
            // buttons update.
            set => SetProperty(ref _buttonText, value);
        }
        public MvxAsyncCommand CloseCommand { get; }
        public MvxAsyncCommand PrimaryCommand { get; }
        protected Task ReturnResult(ModalResult result)
        {
            return NavigationService.Close(this, result);
        }

        public abstract void Prepare(ModalParameter<T> parameter);
        protected abstract string SuccessMessage { get; }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        /// <summary>
        /// This method handles the case when the app is closed during the bottom sheet is open.
        /// View is closed bu the Dispatcher is still trying to execute the task which result is supposed to be send to PickerViewModel.
        /// Following code cancels the task.
        /// </summary>
        /// <param name="viewFinishing"></param>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            // Does nothing when the view is only being recreated or the result has already been
            // delivered.
            if (viewFinishing && CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted)
            {
                CloseCompletionSource?.TrySetCanceled();
            }

            base.ViewDestroy(viewFinishing);
        }
    }
}
