/*
 * Base for tab view models that load their data through an overridable RetrieveDataAsync.
 * Initialize runs it once and records whether it succeeded, and ViewAppearing retries it after a
 * failed load. ForceRefresh reruns it at once when the tab is the current view and otherwise
 * defers it to the next appearance. The class also turns add or edit modal results into a banner
 * or an undo snackbar.
 */
using System;
using System.Threading.Tasks;
using Lucy.Core.Common.Models.Presentation;
using Lucy.Core.Common.ViewModels.Base;
using MvvmCross;

namespace Lucy.Core.CI.ViewModels.Base
{
    public class BaseTabViewModel : BaseViewModel
    {
        /// <summary>
        /// Stays null until Initialize completes, so ViewAppearing does not retry before the first
        /// load has finished.
        /// </summary>
        bool? _wasInitSuccessful;
        bool _mustRefresh;
        protected readonly LucyContext LucyContext = Mvx.IoCProvider.Resolve<LucyContext>();

        public override async Task Initialize()
        {
            await base.Initialize();
            WasInitSuccessful = await RetrieveDataAsync();
        }

        protected virtual Task<bool> RetrieveDataAsync() => Task.FromResult(true);

        public override async void ViewAppearing()
        {
            base.ViewAppearing();

            // Retries only after an explicit failure and not while logging out. While a retry
            // runs, a pending refresh request stays set and is handled on a later appearance.
            if (WasInitSuccessful == false && !LucyContext.IsLoggingOut)
            {
                WasInitSuccessful = await RetrieveDataAsync();
            }
            else if (_mustRefresh)
            {
                _mustRefresh = false;
                // The result of a refresh does not update WasInitSuccessful.
                await RetrieveDataAsync();
            }
        }

        protected bool? WasInitSuccessful
        {
            get => _wasInitSuccessful;
            private set
            {
                if (_wasInitSuccessful != value)
                {
                    _wasInitSuccessful = value;
                    OnWasInitSuccessfulChanged();
                }
            }
        }

        protected virtual void OnWasInitSuccessfulChanged()
        {
        }

        protected virtual async void ForceRefresh()
        {
            _mustRefresh = true;
            if (ViewTracker.CurrentViewModel == this)
            {
                _mustRefresh = false;
                await RetrieveDataAsync();
            }
        }

        /// <summary>
        /// After an add or edit modal: a banner when it was saved, or a snackbar to reopen what was discarded.
        /// </summary>
        protected void HandleAddResult<T>(ModalResult result, Func<T, T, Task> reopen) where T : class
        {
            // A null result or any other close type does nothing.
            switch (result?.CloseType)
            {
                case ModalCloseType.Success:
                    DialogService.ShowBanner(result.Message);
                    break;
                case ModalCloseType.Undo:
                    DialogService.ShowUndoSnackbar(result.Message, async () => await reopen(result.Payload as T, result.OriginalPayload as T));
                    break;
            }
        }
    }
}
