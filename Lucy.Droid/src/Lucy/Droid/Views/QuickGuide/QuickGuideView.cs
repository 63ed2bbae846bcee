/*
 * Shows a step-by-step guide laid over a copy of the home screen. The view model drives
 * QuickGuideStep, and each step raises one section above the rest, shows or hides the add and
 * close buttons, and scrolls the page when needed. A bound transmitter status picks the status
 * icon, and a battery flag dims it. Intro cards snap into place and return to the first card when
 * their data changes. The bottom tab bar is fixed, with Home styled as selected and labels bound
 * to localized text. Back presses go to the view model's close command.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using FFImageLoading.Drawables;
using Lucy.Core.ViewModels.QuickGuide;
using static Lucy.Droid.CI.Resource;
using Lucy.Droid.Common.Utils;
using Lucy.Droid.Common.Views.Base;
using Lucy.Droid.Common.Views.Custom;
using Lucy.Droid.Views.Home.IntroCards;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Lucy.Core.Common.Models;
using AndroidX.Core.Widget;

namespace Lucy.Droid.Views.QuickGuide
{
    [Activity(
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        ResizeableActivity = true,
        ScreenOrientation = ScreenOrientation.Portrait,
        Theme = "@style/Theme.Lucy.TabsRoot")]
    [MvxActivityPresentation]
    public class QuickGuideView : BaseAppCompatActivity<QuickGuideViewModel>
    {
        private ConstraintLayout _addButtons;

        private MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView _categories;

        /// <summary>
        /// Null is a valid state and shows the no-data icon.
        /// </summary>
        private TransmitterStatus? _currentTransmitterStatus;

        private MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView _introCardsRecycler;

        private bool _isBatteryFlat;

        private ConstraintLayout _lovedOne;

        private ImageView _lovedOneImage;

        private ConstraintLayout _navigationBar;
        /// <summary>
        /// Steps 1 to 6 each highlight one section. Step 0 hides the close button, and any other
        /// value highlights nothing.
        /// </summary>
        private int _quickGuideStep;

        private NestedScrollView _scrollView;

        private ConstraintLayout _status;

        private ImageView _statusImageView;

        private ImageView _closeButton;

        /// <summary>
        /// The setter redraws the status icon at once, so bindings must not fire before
        /// _statusImageView is assigned.
        /// </summary>
        public TransmitterStatus? CurrentTransmitterStatus
        {
            get => _currentTransmitterStatus;
            set
            {
                _currentTransmitterStatus = value;
                UpdateStatusImage();
            }
        }

        /// <summary>
        /// Changing this only alters the icon's opacity, but the whole icon is refreshed.
        /// </summary>
        public bool IsBatteryFlat
        {
            get => _isBatteryFlat;
            set
            {
                _isBatteryFlat = value;
                UpdateStatusImage();
            }
        }

        /// <summary>
        /// Each assignment re-runs the full step layout, so setting the same value again is
        /// harmless.
        /// </summary>
        public int QuickGuideStep
        {
            get => _quickGuideStep;
            set
            {
                _quickGuideStep = value;
                UpdateStepUi();
            }
        }

        protected override int StatusBackgroundResId => Resource.Drawable.bg_quick_guide;

        /// <summary>
        /// base is not called, so the activity never finishes here by itself; closing is left to
        /// the command. The task is not awaited, and if ViewModel is null the press does nothing.
        /// </summary>
        public override void OnBackPressed()
        {
            ViewModel?.CloseGuideCommand.ExecuteAsync();
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_quick_guide);

            // Every view must be looked up before set.Apply below. Applying the bindings pushes
            // the current values into the property setters, and those setters use these fields.
            _statusImageView = FindViewById<ImageView>(Resource.Id.imageViewStatus);
            _lovedOne = FindViewById<ConstraintLayout>(Resource.Id.constraintLayoutLovedOne);
            _lovedOneImage = FindViewById<ImageView>(Resource.Id.imageViewLovedOne);
            _status = FindViewById<ConstraintLayout>(Resource.Id.constraintLayoutStatus);
            _introCardsRecycler = FindViewById<MvxRecyclerView>(Resource.Id.recyclerViewIntroCards);
            _categories = FindViewById<MvxRecyclerView>(Resource.Id.recyclerViewCategories);
            _navigationBar = FindViewById<ConstraintLayout>(Resource.Id.constraintLayoutNavigationBar);
            _addButtons = FindViewById<ConstraintLayout>(Resource.Id.constraintLayoutAddButtonHolder);
            _scrollView = FindViewById<NestedScrollView>(Resource.Id.nestedScrollView);
            _closeButton = FindViewById<ImageView>(Resource.Id.buttonBack);

            // The adapter calls IntroCardsAdapterDataSetChanged whenever its data changes.
            var introCardsAdapter = new IntroCardsAdapter((IMvxAndroidBindingContext)BindingContext);
            _introCardsRecycler.SetAdapter(introCardsAdapter);
            introCardsAdapter.DataSetChangedAction = IntroCardsAdapterDataSetChanged;
            // Aligns the nearest card to the left edge after each scroll.
            var snapHelper = new LeftSnapRecyclerViewHelper();
            snapHelper.AttachToRecyclerView(_introCardsRecycler);

            var set = this.CreateBindingSet<QuickGuideView, QuickGuideViewModel>();
            set.Bind(this).For(v => v.CurrentTransmitterStatus).To(vm => vm.ChangeIndicatorSection.CurrentTransmitterStatus);
            set.Bind(introCardsAdapter).For(v => v.ItemsSource).To(vm => vm.IntroCards);
            set.Bind(this).For(v => v.QuickGuideStep).To(vm => vm.QuickGuideStep);

            set.Apply();

            SetupTabView();
        }

        private void IntroCardsAdapterDataSetChanged()
        {
            // The cast assumes the layout gives this recycler a LinearLayoutManager. When no item
            // is visible the position is -1, which is not 0, so the list still scrolls to the
            // start.
            var position = ((LinearLayoutManager) _introCardsRecycler.GetLayoutManager()).FindFirstVisibleItemPosition();
            if (position == 0) return;
            _introCardsRecycler.SmoothScrollToPosition(0);
        }

        // Tabs

        private void SetupTabView()
        {
            // All four tab frames use the same child ids, so each lookup is scoped to its own
            // frame.
            var tabOne = FindViewById<FrameLayout>(Resource.Id.tabOne);
            var tabOneIcon = tabOne.FindViewById<ImageView>(Resource.Id.textViewTitleIcon);
            var tabOneText = tabOne.FindViewById<TextViewWithFont>(Resource.Id.textViewTitleText);

            var tabTwo = FindViewById<FrameLayout>(Resource.Id.tabTwo);
            var tabTwoIcon = tabTwo.FindViewById<ImageView>(Resource.Id.textViewTitleIcon);
            var tabTwoText = tabTwo.FindViewById<TextViewWithFont>(Resource.Id.textViewTitleText);

            var tabThree = FindViewById<FrameLayout>(Resource.Id.tabThree);
            var tabThreeIcon = tabThree.FindViewById<ImageView>(Resource.Id.textViewTitleIcon);
            var tabThreeText = tabThree.FindViewById<TextViewWithFont>(Resource.Id.textViewTitleText);

            var tabFour = FindViewById<FrameLayout>(Resource.Id.tabFour);
            var tabFourIcon = tabFour.FindViewById<ImageView>(Resource.Id.textViewTitleIcon);
            var tabFourText = tabFour.FindViewById<TextViewWithFont>(Resource.Id.textViewTitleText);

            tabOneIcon.SetImageResource(Resource.Drawable.selector_tab_home);
            tabTwoIcon.SetImageResource(Resource.Drawable.selector_tab_lovedone);
            tabThreeIcon.SetImageResource(Resource.Drawable.selector_tab_notebook);
            tabFourIcon.SetImageResource(Resource.Drawable.selector_tab_menu);

            // Home always gets the selected style and the other tabs the default one. Nothing on
            // this screen changes the selection.
            AndroidX.Core.Widget.TextViewCompat.SetTextAppearance(tabOneText, Resource.Style.TextStyle_TabSelected);
            AndroidX.Core.Widget.TextViewCompat.SetTextAppearance(tabTwoText, Resource.Style.TextStyle_TabDefault);
            AndroidX.Core.Widget.TextViewCompat.SetTextAppearance(tabThreeText, Resource.Style.TextStyle_TabDefault);
            AndroidX.Core.Widget.TextViewCompat.SetTextAppearance(tabFourText, Resource.Style.TextStyle_TabDefault);

            // A second binding set that covers only the tab labels.
            var set = this.CreateBindingSet<QuickGuideView, QuickGuideViewModel>();
            set.Bind(tabOneText)
                .For(v => v.Text)
                .To(vm => vm.MainLocalization.Home);
            set.Bind(tabTwoText)
                .For(v => v.Text)
                .To(vm => vm.MainLocalization.History);
            set.Bind(tabThreeText)
                .For(v => v.Text)
                .To(vm => vm.MainLocalization.Notebook);
            set.Bind(tabFourText)
                .For(v => v.Text)
                .To(vm => vm.MainLocalization.Menu);

            set.Apply();
        }

        private void UpdateStatusImage()
        {
            // Drawable here comes from the static import of Lucy.Droid.CI.Resource. Null and None
            // both map to the no-data icon, and any unmatched value gives 0.
            var statusDrawableId = CurrentTransmitterStatus switch
            {
                null => Drawable.ic_status_no_data,
                TransmitterStatus.Dry => Drawable.ic_status_dry,
                TransmitterStatus.NeedToEmpty => Drawable.ic_status_some_urine,
                TransmitterStatus.Wet => Drawable.ic_status_wet,
                TransmitterStatus.Paused => Drawable.ic_status_setup_paused,
                TransmitterStatus.NeedSupport => Drawable.ic_status_setup_error,
                TransmitterStatus.Disconnect => Drawable.ic_status_no_signal,
                TransmitterStatus.None => Drawable.ic_status_no_data,
                _ => 0
            };

            var statusDrawable = Resources.GetDrawable(statusDrawableId, null);
            _statusImageView.SetImageDrawable(statusDrawable);
            // A flat battery leaves the icon visible at 20% opacity; otherwise it is fully opaque.
            _statusImageView.Alpha = IsBatteryFlat ? .2f : 1;
        }

        private void UpdateStepUi()
        {
            // Raising a view's TranslationZ to 100 draws it above its siblings, so only the
            // current step's section stands out. For example, at step 3 only the intro cards sit
            // at 100 and the page scrolls to the top. The loved-one icon, by contrast, stays in
            // its on state for every step from 1 upward.
            _lovedOne.TranslationZ = QuickGuideStep == 1 ? 100 : 0;
            _lovedOneImage.SetImageResource(QuickGuideStep >= 1 ? Resource.Drawable.ic_loved_one_icon_on : Resource.Drawable.ic_loved_one_icon_off);
            _status.TranslationZ = QuickGuideStep == 2 ? 100 : 0;
            _introCardsRecycler.TranslationZ = QuickGuideStep == 3 ? 100 : 0;
            _categories.TranslationZ = QuickGuideStep == 4 ? 100 : 0;
            _navigationBar.TranslationZ = QuickGuideStep == 5 ? 100 : 0;
            _addButtons.TranslationZ = QuickGuideStep == 6 ? 100 : 0;

            // Invisible, not Gone, keeps the space of the add buttons in the layout.
            _addButtons.Visibility = QuickGuideStep == 6 ? ViewStates.Visible : ViewStates.Invisible;
            _closeButton.Visibility = QuickGuideStep == 0 ? ViewStates.Gone : ViewStates.Visible;

            // Step 4 scrolls to the bottom to reveal the categories, and step 3 scrolls back to
            // the top. Other steps keep the current scroll position.
            if (QuickGuideStep == 4) {
                _scrollView.FullScroll((int)FocusSearchDirection.Down);
                return;
            }

            if (QuickGuideStep == 3) {
                _scrollView.FullScroll((int)FocusSearchDirection.Up);
                return;
            }
        }
    }
}
