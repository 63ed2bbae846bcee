/*
 * Backs the tabbed root screen. It supplies the four bottom menu entries, opens the four tab view
 * models together, and opens modals for adding a note, a to-do or a diaper change. Each add modal
 * returns a ModalResult that HandleAddResult turns into a success banner or an undo snackbar. Undo
 * reopens the same modal through ShowAddModal, seeded with the payloads the modal reported, so an
 * undo can repeat any number of times.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Braritra.Shared.Localization;
using Braritra.Shared.Logging;
using Lucy.Core.CI.Models;
using Lucy.Core.CI.ViewModels;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Common.Models.Presentation;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.ViewModels.Help;
using Lucy.Core.ViewModels.Home;
using Lucy.Core.ViewModels.Home.IntroCards;
using Lucy.Core.ViewModels.Menu;
using Lucy.Core.ViewModels.Notebook;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using Lucy.Core.ViewModels.Add;
using Lucy.Core.CI.ViewModels.Insights;
using Lucy.Core.Common.Services.Dialogs;
using Lucy.Core.Common.Services.Storage;

namespace Lucy.Core.ViewModels
{
    public class TabsRootViewModel
        : BaseViewModel
    {
        public TabsRootViewModel()
        {
            Localization = LocalizationService.Localized.Main;

            ShowInitialViewModelsCommand = new MvxAsyncCommand(ShowInitialViewModels);
            HelpCommand = new MvxAsyncCommand(OnHelp);
            TrackChangeCommand = new MvxAsyncCommand(OnTrackChange);
            AddToDoCommand = new MvxAsyncCommand(OnAddToDo);
            AddNoteCommand = new MvxAsyncCommand(OnAddNote);
        }

        public MvxAsyncCommand AddNoteCommand { get; }

        public MvxAsyncCommand AddToDoCommand { get; }
        

       
        /// <summary>
        /// Builds a new list on every read, in the fixed order Home, History, Notebook, Menu, with
        /// labels from the localization captured in the constructor.
        /// </summary>
        public IList<BottomMenu> BottomNavigationItems
        {
            get
            {
                return  new List<BottomMenu>
                {
                    new BottomMenu
                    {
                        Type = BottomMenuType.Home,
                        Text = Localization.Home
                    },
                    new BottomMenu
                    {
                        Type = BottomMenuType.History,
                        Text = Localization.History
                    },
                    new BottomMenu
                    {
                        Type = BottomMenuType.Notebook,
                        Text = Localization.Notebook
                    },
                    new BottomMenu
                    {
                        Type = BottomMenuType.Menu,
                        Text = Localization.Menu
                    }
                };
            }
        }

        public MvxAsyncCommand HelpCommand { get; }

        public Localization.Main Localization { get; }

        public MvxAsyncCommand ShowInitialViewModelsCommand { get; }
        public MvxAsyncCommand TrackChangeCommand { get; }

        // Methods

        public void AddTapped()
        {
            // Only logs and tracks the tap; it opens nothing itself.
            LogService.Info("Add button tapped");
            AnalyticsHelper.TrackEvent("Add button tapped");
        }
        private void HandleAddResult<T>(ModalResult result, Func<BannerIconType, T, T, Task> undoAction, BannerIconType successBannerIconType) where T : class
        {

            // A null result is treated as Cancel. Any close type other than Success or Undo,
            // Cancel included, does nothing.
            var closeType = result?.CloseType ?? ModalCloseType.Cancel;

            switch (closeType)
            {
                case ModalCloseType.Success:
                    DialogService.ShowBanner(
                        result?.Message,
                        successBannerIconType);
                    break;

                case ModalCloseType.Undo:
                    // The snackbar holds a closure over result. When triggered, it passes Payload
                    // and OriginalPayload cast to T, and either becomes null if it is not a T.
                    DialogService.ShowUndoSnackbar(result?.Message,
                        async () => await undoAction(successBannerIconType,
                            result?.Payload as T,
                            result?.OriginalPayload as T));
                    break;
            }
        }


        private Task OnAddNote()
        {
            // The first opening passes no payloads, so the modal starts empty.
            return ShowAddModal<AddNoteViewModel,Note>(BannerIconType.Note);
            
        }

        private Task OnAddToDo()
        {
            return ShowAddModal<AddToDoViewModel,ToDoModel>(BannerIconType.ToDo);
        }

        private Task OnHelp()
        {
            return NavigationService.Navigate<HelpViewModel>();
        }
        private Task OnTrackChange()
        {
            return ShowAddModal<TrackChangeViewModel,DiaperChange>(BannerIconType.TrackChange);
        }

        /// <summary>
        /// Opens TViewModel with a ModalParameter built from the two payloads, waits for its
        /// ModalResult, and hands it to HandleAddResult with this method itself as the undo action.
        /// Example: a note modal closes with Undo, Payload A and OriginalPayload B; tapping undo
        /// calls ShowAddModal&lt;AddNoteViewModel, Note&gt;(Note icon, A, B), which reopens the
        /// note modal with A and B.
        /// </summary>
        private async Task ShowAddModal<TViewModel, TParameter>(BannerIconType iconType, TParameter payload = null, TParameter originalPayload = null) where TViewModel : IMvxViewModel<ModalParameter<TParameter>, ModalResult> where TParameter : class
        {
            var result = await NavigationService.Navigate<TViewModel, ModalParameter<TParameter>, ModalResult>(new ModalParameter<TParameter>(payload, originalPayload, false));
            HandleAddResult<TParameter>(result, ShowAddModal<TViewModel, TParameter>, iconType);
        }

        private async Task ShowInitialViewModels()
        {
            // Starts all four navigations at once and completes when every one has. If any fails,
            // the returned task faults after the rest finish.
            await Task.WhenAll(
                NavigationService.Navigate<HomeViewModel>(),
                NavigationService.Navigate<InsightsViewModel>(),
                NavigationService.Navigate<NotebookViewModel>(),
                NavigationService.Navigate<MenuViewModel>()
            );
        }
    }
}
