/*
 * Runs a modal that lists recent diaper changes loaded in Initialize and lets the user choose one
 * to track. Selecting an item marks it alone as selected and enables TrackSelectedCommand, which
 * closes the modal with that item's DiaperChange as the result. CloseCommand, a failed load, and a
 * confirmed "always dismiss" all close with null; the last one also turns off the
 * untracked-changes intro card setting. ViewDestroy cancels a pending CloseCompletionSource when
 * the view finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Braritra.Shared.Rest.Models;
using Lucy.Core.CI.Models;
using Lucy.Core.CI.Services.LucyApi;
using Lucy.Core.Common.Services.Localization;
using static Lucy.Core.Common.Services.Localization.Localization;
using Lucy.Core.Common.Services.Storage;
using Lucy.Core.Common.ViewModels.Base;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Lucy.Core.CI.ViewModels.UntrackedChanges
{
    public class UntrackedChangesViewModel : BaseViewModel, IMvxViewModelResult<DiaperChange>
    {
        private readonly IDiaperChangeService _diaperChangeService;
        private readonly ILocalSettings _localSettings;

        private UntrackedChangeItem _selectedItem;

        public MvxObservableCollection<UntrackedChangeItem> Items { get; } = new MvxObservableCollection<UntrackedChangeItem>();

        public UntrackedChangesViewModel(
            IDiaperChangeService diaperChangeService,
            ILocalSettings localSettings)
        {
            _diaperChangeService = diaperChangeService;
            _localSettings = localSettings;

            Localization = LocalizationService.Localized.UntrackedChanges;

            AlwaysDismissCommand = new MvxAsyncCommand(OnAlwaysDismiss);

            // Enabled only while SelectedItem is set; the SelectedItem setter re-raises this check
            // whenever the selection changes.
            TrackSelectedCommand = new MvxAsyncCommand(
                () => Close(SelectedItem.Model),
                () => SelectedItem != null);

            CloseCommand = new MvxAsyncCommand(() => Close(null));

            ItemSelectedCommand = new MvxCommand<UntrackedChangeItem>(OnItemSelected);
        }

        public override bool ModalPresentation => true;

        public Common.Services.Localization.Localization.UntrackedChanges Localization { get; }

        /// <summary>
        /// Computed from Items, so it is raised by hand after loading rather than following
        /// collection changes.
        /// </summary>
        public bool HasItems => Items.Any();

        public UntrackedChangeItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (SetProperty(ref _selectedItem, value))
                {
                    TrackSelectedCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public MvxCommand<UntrackedChangeItem> ItemSelectedCommand { get; }

        public MvxAsyncCommand AlwaysDismissCommand { get; }

        public MvxAsyncCommand TrackSelectedCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public override async Task Initialize()
        {
            await base.Initialize();

            await RetrieveRecentChanges();
        }

        /// <summary>
        /// When the view finishes before a result was delivered, the pending completion source is
        /// cancelled so that code awaiting it does not wait forever.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing && CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted)
            {
                CloseCompletionSource?.TrySetCanceled();
            }

            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// The response is captured through the closure. A failed request closes the modal with
        /// null. A null value leaves Items unchanged, while any list, even an empty one, replaces
        /// the contents.
        /// </summary>
        private async Task RetrieveRecentChanges()
        {
            ResponseData<IList<DiaperChange>> result = null;
            var task = Task.Run(async () =>
            {
                result = await _diaperChangeService.GetRecentChangesAsync();

                return result;
            });

            if (!await HandleRequestAsync(task))
            {
                await Close(null);
                return;
            }

            if (result?.Value != null)
            {
                Items.ReplaceWith(result.Value.Select(change => new UntrackedChangeItem(change)));
            }

            await RaisePropertyChanged(nameof(HasItems));
        }

        private Task Close(DiaperChange result)
        {
            return NavigationService.Close(this, result);
        }

        /// <summary>
        /// Keeps a single selection: the tapped item is marked and every other item is cleared.
        /// </summary>
        private void OnItemSelected(UntrackedChangeItem item)
        {
            SelectedItem = item;

            foreach (var changeItem in Items)
            {
                changeItem.IsSelected = changeItem == item;
            }
        }

        /// <summary>
        /// Set from outside through the public setter, as required by IMvxViewModelResult; it is
        /// only cancelled here.
        /// </summary>
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        /// <summary>
        /// The intro card setting is cleared and the modal closed only when the user confirms the
        /// alert.
        /// </summary>
        private async Task OnAlwaysDismiss()
        {
            if (await DialogService.ShowAlert(Localization.DismissModalTitle, Localization.DismissModalDescription, Localization.DismissButtonText, true, true))
            {
                _localSettings.UntrackedChangesIntroCard = false;

                await Close(null);
            }
        }
    }
}
