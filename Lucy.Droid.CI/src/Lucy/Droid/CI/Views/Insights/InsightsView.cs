/*
 * Runs the insights tab: a pager of diagram pages with arrow buttons, five filter tiles and a
 * bound list of diaper-change entries. View-model state arrives through bindings into the
 * CurrentFilter, IsLoading and CurrentPage setters, which either restyle the tiles or rebuild the
 * pager adapter. Arrow clicks, page selections and scrolling on the last page go through
 * PageChangeListener and the Pager* methods. Those methods tell the view model to move, then ask
 * the adapter which position to show. OnCreateView must run first, since it finds the views,
 * creates the adapters and applies bindings. The listeners and delegates are attached in OnResume
 * and detached in OnPause.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.AppBar;
using Java.Lang;
using Lucy.Core.CI.ViewModels.Insights;
using Lucy.Core.Utilities;
using Lucy.Droid.CI.AndroidAdapters;
using Lucy.Droid.CI.Views.Base;
using Lucy.Droid.Common;
using Lucy.Droid.Common.Views.Custom;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Lucy.Droid.CI.Views.Insights
{
    /// <summary>
    /// Presents itself through PresentationAttribute as a tab inside the host's tab layout, with
    /// its page change handling done by the nested PageChangeListener.
    /// </summary>
    [Register(nameof(InsightsView))]
    public class InsightsView : BaseTabsPagerFragment<InsightsViewModel>, IMvxOverridePresentationAttribute
    {
        /// <summary>
        /// Arrow clicks are wired only between OnResume and OnPause; their Enabled state follows
        /// the view model through bindings.
        /// </summary>
        protected ImageView _next;
        protected ConfigurableViewPager _pager;
        protected ImageView _prev;
        
        /// <summary>
        /// Created in OnCreateView from this fragment's binding context; its ItemsSource and
        /// ItemClick are bound to the view model.
        /// </summary>
        private DiaperChangeAdapter _diaperChangeAdapter;

        private TextView _changesCount;
        private TextView _changesTitle;
        private View _changesView;
        private HistoryFilter _currentFilter;
        private TextView _fecesCount;
        private TextView _fecesTitle;
        private View _fecesView;
        private MvxRecyclerView _historyTableView;
        /// <summary>
        /// Replaced whole by CleanFragments; stays null when SetupViewPager returns early, and then
        /// the CurrentPage setter does nothing.
        /// </summary>
        private InsightsPagerAdapter _insightsPagerAdapter;
        private TextView _leakageCount;
        private TextView _leakageTitle;
        private View _leakageView;
        /// <summary>
        /// One instance is kept for the fragment's life, so the removal in OnPause drops the same
        /// object that OnResume added.
        /// </summary>
        private PageChangeListener _pageChangeListener;
        private TextView _redSkinCount;
        private TextView _redSkinTitle;
        private View _redSkinView;
        private SwipeRefreshLayout _swipeRefreshLayout;
        private TextView _toiletVisitsCount;
        private TextView _toiletVisitsTitle;
        private View _toiletVisitsView;

        public HistoryFilter CurrentFilter
        {
            get => _currentFilter;
            // Each assigned value restyles all five tiles, so the binding must not fire before
            // OnCreateView has found the tile views.
            set
            {
                _currentFilter = value;
                UpdateFilterViews(_currentFilter);
            }
        }

        public DiagramPage CurrentPage
        {
            // Always reads null; only the setter acts.
            get => null; 
            set
            {
                // Rebuilds only when the adapter exists, holds no pages and a non-null page
                // arrives; a page arriving while the adapter already has 3 pages is ignored.
                if (_insightsPagerAdapter is null || _insightsPagerAdapter.Count > 0 || value is null)
                {
                    return;
                }

                CleanFragments();
            }
        }

        public bool IsLoading
        {
            get => false;
            set
            {
                // True starts a rebuild of the pager adapter; false is ignored, so the end of a
                // load changes nothing here.
                if (!value)
                {
                    return;
                }
                
                CleanFragments();
            }
        }

        protected override bool IsBottomNavigation => true;

        protected override bool IsScrollingFragmentContainer => false;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base result is discarded; the returned view is the one inflated from
            // insights_view.
            base.OnCreateView(inflater, container, savedInstanceState);

            View root = this.BindingInflate(Resource.Layout.insights_view, null);

            _pager = root.FindViewById<ConfigurableViewPager>(Resource.Id.viewpager);
            _next = root.FindViewById<ImageView>(Resource.Id.right_arrow);
            _prev = root.FindViewById<ImageView>(Resource.Id.left_arrow);
            _changesView = root.FindViewById<View>(Resource.Id.changes_layout);
            _changesCount = root.FindViewById<TextView>(Resource.Id.changes_value);
            _changesTitle = root.FindViewById<TextView>(Resource.Id.changes_text);
            _leakageView = root.FindViewById<View>(Resource.Id.leakage_layout);
            _fecesView = root.FindViewById<View>(Resource.Id.feces_layout);
            _redSkinView = root.FindViewById<View>(Resource.Id.red_skin_layout);
            _toiletVisitsView = root.FindViewById<View>(Resource.Id.toilet_visits_layout);
            _leakageCount = root.FindViewById<TextView>(Resource.Id.leakage_value);
            _leakageTitle = root.FindViewById<TextView>(Resource.Id.leakage_text);
            _fecesCount = root.FindViewById<TextView>(Resource.Id.feces_value);
            _fecesTitle = root.FindViewById<TextView>(Resource.Id.feces_text);
            _redSkinCount = root.FindViewById<TextView>(Resource.Id.red_skin_value);
            _redSkinTitle = root.FindViewById<TextView>(Resource.Id.red_skin_text);
            _toiletVisitsCount = root.FindViewById<TextView>(Resource.Id.toilet_visits_value);
            _toiletVisitsTitle = root.FindViewById<TextView>(Resource.Id.toilet_visits_text);
            _swipeRefreshLayout = root.FindViewById<SwipeRefreshLayout>(Resource.Id.swipe_refresh_layout);
            _swipeRefreshLayout.SetColorSchemeColors(Resources.GetIntArray(Resource.Array.swipe_refresh_colors));
            _pageChangeListener = new PageChangeListener(PagerMovePrevious, PagerMoveNext, SwipeNext);
            _historyTableView = root.FindViewById<MvxRecyclerView>(Resource.Id.diaper_change_recycler);
            // Must exist before SetupBindings, which binds its items and click command.
            _diaperChangeAdapter = new DiaperChangeAdapter((IMvxAndroidBindingContext)BindingContext);
            _historyTableView.SetAdapter(_diaperChangeAdapter);

            SetToolbar(root);
            // Runs before SetupBindings so the adapter exists when the first IsLoading and
            // CurrentPage values arrive; otherwise CurrentPage would be ignored.
            SetupViewPager();
            SetupBindings();

            // Pull-to-refresh is allowed only while the app bar sits at offset 0, so the gesture
            // is off whenever the bar is partly collapsed.
            root
                .FindViewById<AppBarLayout>(Resource.Id.app_bar_layout)
                .OffsetChanged += (s, e) => _swipeRefreshLayout.Enabled = e.VerticalOffset == 0;

            return root;
        }

        public override void OnPause()
        {
            base.OnPause();

            // Undoes what OnResume adds, so a paused fragment neither reacts to arrows or page
            // changes nor answers the pager's can-move checks.
            if (_next != null)
            {
                _next.Click -= NextClickEvent;
            }

            if (_prev != null)
            {
                _prev.Click -= PrevClickEvent;
            }

            RemovePagerListeners();

            if (_pager != null)
            {
                // Assigning null clears every delegate on these members, not only the ones added
                // in OnResume.
                _pager.CanMovePrevious = null;
                _pager.CanMoveNext = null;
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            if (_next != null)
            {
                _next.Click += NextClickEvent;
            }

            if (_prev != null)
            {
                _prev.Click += PrevClickEvent;
            }
            
            AddPagerListeners();

            if (_pager != null)
            {
                // Pairs with the null reset in OnPause, so each resume leaves one delegate of each
                // kind.
                _pager.CanMovePrevious += CanMovePrevious;
                _pager.CanMoveNext += CanMoveNext;
            }
        }

        public MvxBasePresentationAttribute PresentationAttribute(MvxViewModelRequest request)
        {
            return new MvxTabLayoutPresentationAttribute()
            {
                TabLayoutResourceId = Resource.Id.tabs,
                ViewPagerResourceId = Resource.Id.main_view_pager,
                Title = nameof(InsightsView)
            };
        }

        protected void SetupViewPager()
        {
            // Without a pager or child fragment manager no adapter is created, and the CurrentPage
            // and page-move paths stay inert.
            if (_pager == null || ChildFragmentManager == null)
            {
                return;
            }

            _insightsPagerAdapter = new InsightsPagerAdapter(ViewModel, Activity, ChildFragmentManager);
            _pager.Adapter = _insightsPagerAdapter;
        }
        
        private void AddPagerListeners()
        {
            if (_pager is null)
            {
                return;
            }
            
            // Seeds the listener with the page shown now, so its first OnPageSelected compares
            // against the real position, not one left from before the pause.
            _pageChangeListener.SetCurrentPosition(_pager.CurrentItem);
            
            _pager.AddOnPageChangeListener(_pageChangeListener);
        }

        /// <summary>
        /// Answers false when no view model is attached; the pager calls these through its
        /// CanMoveNext and CanMovePrevious delegates.
        /// </summary>
        private bool CanMoveNext() => ViewModel?.CanMoveNext ?? false;

        private bool CanMovePrevious() => ViewModel?.CanMovePrevious ?? false;

        private void CleanFragments()
        {
            // A fresh adapter is attached before its fragments are cleared and reset, then the
            // pager jumps to the last page; with 4 pages after Reset that is index 3.
            _insightsPagerAdapter = new InsightsPagerAdapter(ViewModel, Activity, ChildFragmentManager);
            _pager.Adapter = _insightsPagerAdapter;
            _insightsPagerAdapter.CleanFragments();
            _insightsPagerAdapter.Reset();
            _pager.CurrentItem = _insightsPagerAdapter.Count - 1;
        }

        private void NextClickEvent(object sender, System.EventArgs e)
        {
            // The ++ expression yields the incremented number, not a re-read of CurrentItem. On
            // page 2 of 3 it yields 3, which equals Count, so PagerMoveNext runs directly. On
            // earlier pages the move right reaches PagerMoveNext through the page listener
            // instead.
            if (++_pager.CurrentItem == _pager.Adapter.Count)
            {
                PagerMoveNext();
            }
        }

        private void PagerMoveNext()
        {
            // Skips while the view model is loading, so repeated triggers during a load, such as
            // scroll callbacks, do not stack several moves.
            if (_pager is null || ViewModel.IsLoading)
            {
                return;
            }
            
            ViewModel.MoveNext();
            
            // The adapter maps the old position to the one to show after the view model has moved.
            _pager.CurrentItem = _insightsPagerAdapter.MovedToNext(_pager.CurrentItem);
        }

        private void PagerMovePrevious()
        {
            if (_pager is null || ViewModel.IsLoading)
            {
                return;
            }
            
            ViewModel.MovePrevious();
            
            _pager.CurrentItem = _insightsPagerAdapter.MovedToPrevious(_pager.CurrentItem);
        }

        /// <summary>
        /// Lowering CurrentItem makes the attached page listener see a smaller position and call
        /// PagerMovePrevious.
        /// </summary>
        private void PrevClickEvent(object sender, System.EventArgs e) => _pager.CurrentItem--;

        private void RemovePagerListeners() => _pager?.RemoveOnPageChangeListener(_pageChangeListener);
        
        /// <summary>
        /// Selected tiles get the selected drawable and white text; others get a transparent
        /// background with title-coloured count and blue title.
        /// </summary>
        private void SetFilterAppearance(View container, 
            TextView countText, 
            TextView titleText, 
            bool selected)
        {
            if (selected)
            {
                container.SetBackgroundResource(Resource.Drawable.bg_filters_selected);
                countText.SetTextColor(Resources.GetColor(Resource.Color.main_white, null));
                titleText.SetTextColor(Resources.GetColor(Resource.Color.main_white, null));
            }
            else
            {
                container.SetBackgroundColor(Resources.GetColor(Resource.Color.transparent, null));
                countText.SetTextColor(Resources.GetColor(Resource.Color.large_title_color, null));
                titleText.SetTextColor(Resources.GetColor(Resource.Color.text_blue, null));
            }
        }

        private void SetupBindings()
        {
            var set = this.CreateBindingSet<InsightsView, InsightsViewModel>();
            // Tiles send their own HistoryFilter through ApplyFilterCommand, and the view model's
            // CurrentFilter comes back through the CurrentFilter setter to restyle them.
            set.Bind(this).For(v => v.CurrentFilter).To(vm => vm.CurrentFilter);
            set.Bind(_changesView).For(v => v.BindClick()).To(vm => vm.ApplyFilterCommand).CommandParameter(HistoryFilter.Changes);
            set.Bind(_leakageView).For(v => v.BindClick()).To(vm => vm.ApplyFilterCommand).CommandParameter(HistoryFilter.Leakages);
            set.Bind(_fecesView).For(v => v.BindClick()).To(vm => vm.ApplyFilterCommand).CommandParameter(HistoryFilter.Feces);
            set.Bind(_redSkinView).For(v => v.BindClick()).To(vm => vm.ApplyFilterCommand).CommandParameter(HistoryFilter.RedSkin);
            set.Bind(_toiletVisitsView).For(v => v.BindClick()).To(vm => vm.ApplyFilterCommand).CommandParameter(HistoryFilter.ToiletVisits);
            set.Bind(_next).For(v => v.Enabled).To(vm => vm.CanMoveNext);
            set.Bind(_prev).For(v => v.Enabled).To(vm => vm.CanMovePrevious);
            // Both feed setters that may rebuild the pager adapter.
            set.Bind(this).For(v => v.IsLoading).To(vm => vm.IsLoading);
            set.Bind(this).For(v => v.CurrentPage).To(vm => vm.CurrentPage);
            
            set.Bind(_diaperChangeAdapter).For(v => v.ItemsSource).To(vm => vm.FilteredDiaperChangeItems);
            set.Bind(_diaperChangeAdapter).For(v => v.ItemClick).To(vm => vm.ItemSelectedCommand);

            set.Apply();
        }

        private void SwipeNext()
        {
            var currentItem = _pager.CurrentItem;
            var countOfTiles =  _pager.Adapter.Count;
            // Fires only on the last page: with 5 pages and current item 4, 4 + 1 equals 5 and
            // PagerMoveNext runs.
            if (currentItem + 1 == countOfTiles)
            {
                PagerMoveNext();
            }
        }

        private void UpdateFilterViews(HistoryFilter currentFilter)
        {
            // At most one tile matches and is drawn selected; a value matching none leaves all
            // five unselected.
            SetFilterAppearance(_changesView, _changesCount, _changesTitle, currentFilter == HistoryFilter.Changes);
            SetFilterAppearance(_leakageView, _leakageCount, _leakageTitle, currentFilter == HistoryFilter.Leakages);
            SetFilterAppearance(_fecesView, _fecesCount, _fecesTitle, currentFilter == HistoryFilter.Feces);
            SetFilterAppearance(_redSkinView, _redSkinCount, _redSkinTitle, currentFilter == HistoryFilter.RedSkin);
            SetFilterAppearance(_toiletVisitsView, _toiletVisitsCount, _toiletVisitsTitle, currentFilter == HistoryFilter.ToiletVisits);
        }

        /// <summary>
        /// Turns page events into previous, next and last-page actions by comparing each selected
        /// position with the last one it recorded.
        /// </summary>
        internal class PageChangeListener : Object, ViewPager.IOnPageChangeListener
        {
            private readonly System.Action _nextAction;
            private readonly System.Action _prevAction;
            private readonly System.Action _swipeNext;
            
            /// <summary>
            /// Last position that counted as a move; seeded by SetCurrentPosition and updated only
            /// inside OnPageSelected.
            /// </summary>
            private int _previousPosition;

            public PageChangeListener(System.Action prevAction, System.Action nextAction, System.Action swipeNext)
            {
                _prevAction = prevAction;
                _nextAction = nextAction;
                _swipeNext = swipeNext;
            }

            public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
            {
                // Called repeatedly during any scroll, so SwipeNext must check the position itself
                // before moving.
                _swipeNext?.Invoke();
            }

            public void OnPageScrollStateChanged(int state) {}

            public void OnPageSelected(int position)
            {
                // From 3 to 2 this branch stores 2 and fires the previous action.
                if (_previousPosition > position)
                {
                    // Landing on page 0 records 1. A later selection of page 1 then fires neither
                    // action, and another selection of page 0 fires the previous action again.
                    _previousPosition = position == 0 ? 1 : position;
                    _prevAction?.Invoke();
                }
                
                // After the first branch updates the field this test is false, so each call fires
                // at most one action.
                if (_previousPosition < position)
                {
                    _previousPosition = position;
                    _nextAction?.Invoke();
                }
            }

            public void SetCurrentPosition(int currentPosition)
            {
                _previousPosition = currentPosition;
            }
        }
    }
}
