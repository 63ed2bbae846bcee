/*
 * Runs a step-by-step walkthrough of the home screen, filled with fixed sample data instead of
 * account data. An integer step counter, moved by the next and previous commands, turns one step
 * flag on for each value from 0 to 7 and all flags off outside that range. Steps 0 and 1 also set
 * the transmitter-registered flag and swap the single intro card. The constructor loads the
 * example change indicator, loved-one section and categories, then sets the step to 0 to show the
 * welcome step. Closing goes to the tabs root for a new account or else closes this view, then
 * clears the context's new-account flag.
 */
using System;
using Lucy.Core.CI.ViewModels;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.ViewModels;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.ViewModels.Home;
using Lucy.Core.ViewModels.Home.IntroCards;
using Lucy.Core.CI;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Lucy.Core.Common.Models.LovedOne;

namespace Lucy.Core.ViewModels.QuickGuide
{
    public class QuickGuideViewModel : BaseViewModel
    {
        bool _isTransmitterRegistered;
        /// <summary>
        /// Current step index with no bounds check, so going below 0 or above 7 leaves every step
        /// flag false.
        /// </summary>
        int _quickGuideStep;
        bool _showWelcomeStep;
        bool _showLovedOneStep;
        bool _showChangeIndicatorStep;
        bool _showIntroCardsStep;
        bool _showCategoriesStep;
        bool _showNavigationStep;
        bool _showAddButtonStep;
        bool _showFinalStep;

        public bool IsNewAccount { get; }
        protected readonly LucyContext LucyContext = Mvx.IoCProvider.Resolve<LucyContext>();

        #region Bindings

        public MvxObservableCollection<IntroCard> IntroCards { get; } = new MvxObservableCollection<IntroCard>();
        public MvxObservableCollection<CategoryItem> Categories { get; } = new MvxObservableCollection<CategoryItem>();

        public QuickGuideViewModel()
        {
            // Read once here; the close command uses this copy, not the context's current value.
            IsNewAccount = LucyContext.IsNewAccount;
            // The localization properties must be set before the sections and categories below,
            // which read their example texts.
            Localization = LocalizationService.Localized.Quickguide;
            MainLocalization = LocalizationService.Localized.Main;
            HomeLocalization = LocalizationService.Localized.Home;

            NextStepCommand = new MvxCommand(() => QuickGuideStep++);
            PreviousStepCommand = new MvxCommand(() => QuickGuideStep--);
            // The new-account flag is cleared only after navigation completes, so it stays set if
            // navigation throws.
            CloseGuideCommand = new MvxAsyncCommand(async () =>
            {
                if (IsNewAccount)
                    await NavigationService.Navigate<TabsRootViewModel>();
                else
                    await NavigationService.Close(this);

                LucyContext.IsNewAccount = false;
            });

            ChangeIndicatorSection = Mvx.IoCProvider.IoCConstruct<ChangeIndicatorSection>();
            // Sample status for the guide: transmitter Dry, changed ten minutes before now.
            ChangeIndicatorSection.UpdateTransmitterStatus(new StatusResult
            {
                Status = TransmitterStatus.Dry,
                StatusChangedDateTime = DateTime.Now.AddMinutes(-10)
            });

            LovedOneSection = Mvx.IoCProvider.IoCConstruct<LovedOneSection>();
            LovedOneSection.Update(new LovedOneModel()
            {
                Name = Localization.LovedOneExampleName
            });

            PrepareCategories();

            // Goes through the property so the setter sets the step flags and loads the welcome
            // intro card. SetProperty reports no change for 0, but the setter still updates the
            // flags.
            QuickGuideStep = 0;

        }

        /// <summary>
        /// Fixed to true because the guide always fills both sample collections.
        /// </summary>
        public bool HasIntroCards
        {
            get
            {
                return true;
            }
        }

        public bool HasCategories
        {
            get
            {
                return true;
            }
        }

        protected bool IsRefreshButtonVisible
        {
            get
            {
                return false;
            }
        }

        public LovedOneSection LovedOneSection { get; }
        public ChangeIndicatorSection ChangeIndicatorSection { get; }

        public bool IsTransmitterRegistered
        {
            get => _isTransmitterRegistered;
            set => SetProperty(ref _isTransmitterRegistered, value);
        }

        public bool ShowWelcomeStep
        {
            get => _showWelcomeStep;
            set
            {
                // The value is stored before the early return so switching the step off is still
                // notified. Only switching it on changes the registration flag and the card.
                SetProperty(ref _showWelcomeStep, value);

                if (!value)
                    return;

                // The welcome step shows the unregistered state with the change indicator intro
                // card.
                IsTransmitterRegistered = false;

                IntroCards.ReplaceWith(new[] {new ChangeIndicatorIntroCard().SetupForDismissTime(0)});
            }
        }
        public bool ShowLovedOneStep
        {
            get => _showLovedOneStep;
            set
            {
                SetProperty(ref _showLovedOneStep, value);

                if (!value)
                    return;

                // The loved-one step shows the registered state with the care team card, built
                // with the example username.
                IsTransmitterRegistered = true;

                IntroCards.ReplaceWith(new[] { new CareTeamIntroCard().SetupForDismissTime(0, null, Localization.ExampleUsername) });
            }
        }
        public bool ShowChangeIndicatorStep
        {
            get => _showChangeIndicatorStep;
            set
            {
                SetProperty(ref _showChangeIndicatorStep, value);
            }
        }
        public bool ShowIntroCardsStep
        {
            get => _showIntroCardsStep;
            set
            {
                SetProperty(ref _showIntroCardsStep, value);
            }
        }
        public bool ShowCategoriesStep
        {
            get => _showCategoriesStep;
            set
            {
                SetProperty(ref _showCategoriesStep, value);
            }
        }
        public bool ShowNavigationStep
        {
            get => _showNavigationStep;
            set
            {
                SetProperty(ref _showNavigationStep, value);
            }
        }
        public bool ShowAddButtonStep
        {
            get => _showAddButtonStep;
            set
            {
                SetProperty(ref _showAddButtonStep, value);
            }
        }
        public bool ShowFinalStep
        {
            get => _showFinalStep;
            set
            {
                SetProperty(ref _showFinalStep, value);
            }
        }

        public int QuickGuideStep
        {
            get => _quickGuideStep;
            set
            {
                SetProperty(ref _quickGuideStep, value);
                // Only the flag that becomes true reloads a card. Example: value 1 sets
                // ShowWelcomeStep false, which returns early, then ShowLovedOneStep true, which
                // loads the care team card. For steps 2 to 7, IntroCards and
                // IsTransmitterRegistered keep whatever step 0 or 1 last set.
                ShowWelcomeStep = value == 0;
                ShowLovedOneStep = value == 1;
                ShowChangeIndicatorStep = value == 2;
                ShowIntroCardsStep = value == 3;
                ShowCategoriesStep = value == 4;
                ShowNavigationStep = value == 5;
                ShowAddButtonStep = value == 6;
                ShowFinalStep = value == 7;
            }
        }

        public MvxCommand NextStepCommand { get; }
        public MvxCommand PreviousStepCommand { get; }

        public MvxAsyncCommand CloseGuideCommand { get; }

        public Common.Services.Localization.Localization.Quickguide Localization { get; }
        public Common.Services.Localization.Localization.Main MainLocalization { get; }

        public Common.Services.Localization.Localization.Home HomeLocalization { get; }
        public System.Collections.Generic.IList<BottomMenu> BottomNavigationItems
        {
            get
            {
                // Builds a new list on every read, with labels taken from MainLocalization.
                return new System.Collections.Generic.List<BottomMenu>
                {
                    new BottomMenu {Type = BottomMenuType.Home, Text = MainLocalization.Home},
                    new BottomMenu {Type = BottomMenuType.History, Text = MainLocalization.History},
                    new BottomMenu {Type = BottomMenuType.Notebook, Text = MainLocalization.Notebook},
                    new BottomMenu {Type = BottomMenuType.Menu, Text = MainLocalization.Menu}
                };
            }
        }

        #endregion

        #region Methods

        private void PrepareCategories()
        {
            // The numbers 0, 1 and 5 are formatted into the subtitle templates as sample counts.
            var allCategories = new System.Collections.Generic.List<CategoryItem>()
            {
                new CategoryItem(CategoryType.ToDo, HomeLocalization.CategoryTitleToDo, string.Format(HomeLocalization.CategorySubtitleToDo, 0)),
                new CategoryItem(CategoryType.CareTeam, HomeLocalization.CategoryTitleCareTeam, string.Format(HomeLocalization.CategorySubtitleCareTeam, 1)),
                new CategoryItem(CategoryType.CareAdvice, HomeLocalization.CategoryTitleCareAdvice, string.Format(HomeLocalization.CategorySubtitleCareAdvice, 5))
            };

            Categories.ReplaceWith(allCategories);
        }

        #endregion

    }
}
