using System;
using System.Threading.Tasks;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Messages;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Services.LucyApi;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using ICommand = System.Windows.Input.ICommand;
using Lucy.Core.Common.Models.Presentation;
using System.Collections.Specialized;
using System.Linq;
using Lucy.Core.ViewModels.Add;
using Braritra.Shared.Logging;
using LucyModels = Lucy.Core.Common.Models;
using LocalizationModels = Lucy.Core.Common.Services.Localization;
using Braritra.Shared.Models;
using Lucy.Core.Common.Services.Dialogs;

namespace Lucy.Core.ViewModels.ToDo
{
    public class ToDoViewModel : BaseViewModel
    {
        private readonly ToDoHandler _toDoHandler;
        private readonly IToDoService _toDoService;
        private bool _isRefreshButtonVisible;
        private bool _isRefreshing;

        public MvxObservableCollection<IToDoListItem> ToDos { get; } = new MvxObservableCollection<IToDoListItem>();

        public ToDoViewModel(ToDoHandler toDoHandler, IToDoService toDoService)
        {
            _toDoHandler = toDoHandler;
            _toDoService = toDoService;
            Localization = LocalizationService.Localized.ToDo;

            // The subscription tokens are kept in MessengerTokens. The MvvmCross messenger drops a
            // subscription once its token is no longer referenced.
            MessengerTokens.Add(Messenger.Subscribe<NotificationReceivedMessage>(NotificationReceived));
            MessengerTokens.Add(Messenger.Subscribe<ToDoCrudMessage>(ToDoSaved));

            AddCommand = new MvxAsyncCommand(() => OnAddAsync());
            BackCommand = new MvxAsyncCommand(() => NavigationService.Close(this));
            ItemSelectedCommand = new MvxAsyncCommand<IToDoListItem>(OnToDoSelected);
            RefreshCommand = new MvxAsyncCommand(OnRefreshAsync);

            ToDos.CollectionChanged += ToDosOnCollectionChanged;
        }

        public LocalizationModels.Localization.ToDo Localization { get; }

        public MvxAsyncCommand AddCommand { get; }

        public MvxAsyncCommand BackCommand { get; }

        public MvxAsyncCommand<IToDoListItem> ItemSelectedCommand { get; }

        public MvxAsyncCommand RefreshCommand { get; }

        public bool IsRefreshButtonVisible
        {
            get => _isRefreshButtonVisible;
            set => SetProperty(ref _isRefreshButtonVisible, value);
        }

        /// <summary>
        /// True only when the list is empty and nothing is loading. This keeps the empty state
        /// hidden during the first load in Initialize.
        /// </summary>
        public  bool NoToDos => !ToDos.Any() && !IsLoading;

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // IsLoading wraps only the first load. Pull-to-refresh uses IsRefreshing instead, so
            // the empty state is not hidden during a refresh.
            IsLoading = true;

            await RetrieveToDos();

            IsLoading = false;
        }

        protected override void OnIsLoadingChanged()
        {
            base.OnIsLoadingChanged();

            RaisePropertyChanged(nameof(NoToDos));
        }

        private async Task OnRefreshAsync()
        {
            IsRefreshing = true;

            await RetrieveToDos();

            IsRefreshing = false;
        }

        /// <summary>
        /// A null result counts as Cancel and does nothing. On Undo, the snackbar action calls this
        /// method again with the returned payload and original payload. That reopens the add modal
        /// with the entered data, and it can repeat for as many undos as the user makes.
        /// </summary>
        private async Task OnAddAsync(ToDoModel payload = null, ToDoModel originalPayload = null)
        {
            var result = await NavigationService.Navigate<AddToDoViewModel, ModalParameter<ToDoModel>, ModalResult>(
                new ModalParameter<ToDoModel>(payload, originalPayload, false));

            switch (result?.CloseType ?? ModalCloseType.Cancel)
            {
                case ModalCloseType.Success:
                    DialogService.ShowBanner(result?.Message, BannerIconType.Checkbox);
                    break;
                case ModalCloseType.Undo:
                    DialogService.ShowUndoSnackbar(result?.Message, async () => { await OnAddAsync(result?.Payload as ToDoModel, result?.OriginalPayload as ToDoModel); });
                    break;
            }
        }

        private async Task RetrieveToDos()
        {
            // Whenever Value is non-null it replaces the list, even when the result is
            // unsuccessful. The refresh button is hidden only on success. The error, which may be
            // null, is always passed to HandleRequestError afterwards.
            var toDosResult = await Task.Run(_toDoHandler.GetToDos);

            if (toDosResult.Value != null)
            {
                ToDos.ReplaceWith(toDosResult.Value);
            }

            if (toDosResult.IsSuccessful)
            {
                IsRefreshButtonVisible = false;
            }

            await RaisePropertyChanged(nameof(NoToDos));

            await HandleRequestError(toDosResult.Error);
        }

        private void ToDosOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(NoToDos));
        }

        /// <summary>
        /// A to-do notification only shows the refresh button. It does not reload the list by
        /// itself.
        /// </summary>
        private void NotificationReceived(NotificationReceivedMessage message)
        {
            if (message.NotificationType == NotificationType.ToDoCrud)
            {
                IsRefreshButtonVisible = true;
            }
        }

        private async Task OnToDoSelected(IToDoListItem item)
        {
            if (!(item is ToDoListItem toDo))
            {
                return;
            }

            // Wraps RestoreAsync as a parameterless void callback so it can be passed to the undo
            // snackbar.
            async void OnRestoreAsync() => await RestoreAsync();

            async Task RestoreAsync()
            {
                var toDoModel = toDo.GetDto();
                var payload = new LucyModels.ToDo(toDoModel);
                
                var response = await this
                    .HandleRequestAsync(Task.Run(() => _toDoService.RestoreToDoAsync(payload)));
                    
                if (response)
                {
                    _toDoHandler.AddToDo(toDoModel, ToDos);
                    AnalyticsHelper.TrackCrudEvent(toDo, CrudAction.Restored, toDo.Id);
                }
            }

            var result = await NavigationService.Navigate<TodoInfoModalViewModel, ToDoListItem, ModalResult>(toDo);

            switch (result?.CloseType ?? ModalCloseType.Cancel)
            {
                case ModalCloseType.Success:
                    if (!(result?.Payload is ToDoModel todo)) return;
                    _toDoHandler.UpdateToDo(todo, ToDos);
                    break;

                case ModalCloseType.Edit:
                    // A done item that returns Edit is removed from the local list, and the
                    // snackbar shown just before offers to restore it.
                    if (toDo.Done)
                    {
                        DialogService.ShowUndoSnackbar(result?.Message, OnRestoreAsync);

                        _toDoHandler.RemoveToDo(toDo.GetDto(), ToDos);
                    }
                    else
                    {
                        // Opens the add modal in edit mode. This local function calls itself again
                        // from an undo snackbar so the edit can be reopened with the values from
                        // before.
                        async Task OpenAddToDoAsync(ToDoModel payload = null, ToDoModel originalPayload = null)
                        {
                            var addResult = await NavigationService.Navigate<AddToDoViewModel, ModalParameter<ToDoModel>, ModalResult>(
                                    new ModalParameter<ToDoModel>(payload, originalPayload, isEdit: true));

                            void HandleResult()
                            {
                                // Cancel and any other close type fall through with no change to
                                // the list.
                                switch (addResult?.CloseType ?? ModalCloseType.Cancel)
                            {
                                case ModalCloseType.Success:
                                    {
                                        _toDoHandler.UpdateToDo(addResult?.Payload as ToDoModel, ToDos);
                                        break;
                                    }

                                    case ModalCloseType.Undo:
                                    {
                                        // With no original payload the edit cannot be rolled back,
                                        // so the item is removed and the undo restores it through
                                        // the service. Otherwise the undo reopens the edit modal.
                                        if (addResult?.OriginalPayload == null)
                                        {
                                            _toDoHandler.RemoveToDo(toDo.GetDto(), ToDos);
                                            DialogService.ShowUndoSnackbar(addResult?.Message, async () => { await RestoreAsync(); });
                                        }
                                        else
                                        {
                                            DialogService.ShowUndoSnackbar(addResult.Message, async () => { await OpenAddToDoAsync(addResult.Payload as ToDoModel, addResult.OriginalPayload as ToDoModel); });
                                        }

                                        break;
                                    }
                                }
                            }

                            HandleResult();
                        }

                        var todoItem = toDo.GetDto();

                        // The same DTO is passed as both payload and original, so the modal starts
                        // from the item's current values.
                        await OpenAddToDoAsync(todoItem, todoItem);
                    }

                    break;
            }
        }

        /// <summary>
        /// Created and Updated messages are applied to the list. Deleted and Restored are ignored
        /// here, and any other action throws ArgumentOutOfRangeException.
        /// </summary>
        private void ToDoSaved(ToDoCrudMessage message)
        {
            switch (message.Action)
            {
                case CrudAction.Created:
                    _toDoHandler.AddToDo(message.Payload, ToDos);
                    break;
                case CrudAction.Updated:
                    _toDoHandler.UpdateToDo(message.Payload, ToDos);
                    break;
                case CrudAction.Deleted:
                    break;
                case CrudAction.Restored:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
