/*
 * Shows one page of an insights bar diagram inside a tab layout, building a row of weighted bars
 * from the DiagramPage view model's items and animating each bar's height. The fragment binds its
 * Items property and a loader's visibility to the view model. Setting Items rebuilds the bars, so
 * OnCreateView must assign _view before the bindings are applied. Each BarView has its own binding
 * context over one DiagramItem. It binds the day label colour to IsSelected and the bar weight to
 * Height, and a click toggles IsSelected on that item.
 */
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Lucy.Core.CI.ViewModels.Insights;
using Lucy.Droid.Common.Converters;
using Lucy.Droid.Common.Views.Base;
using Lucy.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using Android.Content;
using Android.Graphics;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;

namespace Lucy.Droid.CI.Views.Insights
{
    [MvxTabLayoutPresentation(FragmentHostViewType = typeof(InsightsView))]
    public class InsightPageView : BaseFragment<DiagramPage>, IMvxOverridePresentationAttribute
    {
        IReadOnlyList<DiagramItem> _items;
        /// <summary>
        /// Tracks the bars built for the current Items and is emptied on a null list, on each
        /// rebuild and on destroy.
        /// </summary>
        readonly List<BarView> _barList = new List<BarView>();
        View _loader;
        View _view;

        public IReadOnlyList<DiagramItem> Items
        {
            get => _items;
            set
            {
                // A null list only empties the tracked list; any non-null list, even an empty one,
                // rebuilds the bars from scratch.
                _items = value;
                if (_items == null)
                    _barList.Clear();
                else
                    CreateInsightsBars();
            }
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            
            _view = this.BindingInflate(Resource.Layout.insights_pager_item, null);
            
            _loader = _view.FindViewById<View>(Resource.Id.loader);

            // Must run after the loader lookup, because the binding set targets _loader.
            SetupBindings();

            return _view;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            _barList.Clear();
        }

        /// <summary>
        /// Overrides the class attribute for each request and also names the ViewPager that hosts
        /// the page.
        /// </summary>
        public MvxBasePresentationAttribute PresentationAttribute(MvxViewModelRequest request)=> new MvxTabLayoutPresentationAttribute()
        {
            ViewPagerResourceId = Resource.Id.viewpager,
            FragmentHostViewType = typeof(InsightsView)
        };
        
        void CreateInsightsBars()
        {
            var barsHolder = _view.FindViewById<LinearLayout>(Resource.Id.bars_layout);
            // Each wrapper has weight 1, so a sum equal to the item count gives every bar an equal
            // width; for example, 7 items give each bar 1/7 of the row.
            barsHolder.WeightSum = Items.Count;
            
            // Clearing both the list and the views keeps bars from a previous list from staying
            // behind.
            _barList.Clear();
            barsHolder.RemoveAllViews();
            
            foreach (var item in Items)
            {
                // A width of 0 with weight 1 lets the LinearLayout share its width among the
                // wrappers by weight.
                var barBackgroundView = new FrameLayout(Context)
                {
                    LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1/*Weight*/)
                };
                
                // The item becomes the bar's data context, so its bindings follow that item alone.
                var barView = new BarView(Context, item);
                
                barBackgroundView.AddView(barView);
                _barList.Add(barView);
                
                barsHolder.AddView(barBackgroundView);
            }
        }
        
        /// <summary>
        /// Each change of the view model's Items goes through the setter and rebuilds the bars, and
        /// the converter maps IsLoading to the loader's visibility.
        /// </summary>
        void SetupBindings() => this.CreateBindingSet<InsightPageView, DiagramPage>()
            .Bind(this).For(v => v.Items).To(vm => vm.Items)
            .Bind(_loader).For(v => v.Visibility).To(vm => vm.IsLoading).WithConversion<VisibilityGoneValueConverter>()
            .Apply();
        
        public class BarView : ConstraintLayout, IMvxBindingContextOwner
        {
            readonly View _bar;
            readonly TextView _day;
            ValueAnimator _animator;
            float _barHeight;

            public BarView(Context context, DiagramItem item) : base(context)
            {
                // The cast requires the Context to implement IMvxLayoutInflaterHolder, or it
                // throws InvalidCastException.
                BindingContext = new MvxAndroidBindingContext(context, (IMvxLayoutInflaterHolder) context, item);
                this.BindingInflate(Resource.Layout.insights_bar_item, this);

                Click += ViewItemOnClick;
                
                _day = FindViewById<TextView>(Resource.Id.day);
                _bar = FindViewById<View>(Resource.Id.bar_view);
                
                SetBindings();
            }

            public float BarHeight
            {
                get => _barHeight;
                set
                {
                    _barHeight = value;
                    // Stopping the previous animator keeps two animations from writing the weight
                    // at once.
                    _animator?.Cancel();
                    _animator?.Dispose();
                    
                    // The animation starts from the bar's current weight, not the old BarHeight,
                    // so an interrupted animation carries on from where it stopped. For example, a
                    // weight of 0.3 mid-animation with a new Height of 0.8 animates from 0.3 to
                    // 0.8 over 500 ms.
                    var fromHeight = ((LinearLayout.LayoutParams) _bar.LayoutParameters).Weight;
                    _animator = ValueAnimator.OfFloat(fromHeight, value);

                    _animator.SetDuration(500);
                    _animator.Update += (sender, e) =>
                    {
                        var animatedValue = (float) _animator.AnimatedValue;

                        var param = ((LinearLayout.LayoutParams) _bar.LayoutParameters);
                        param.Weight = animatedValue;
                        // Assigning the params back requests a new layout, so each frame's weight
                        // is drawn.
                        _bar.LayoutParameters = param;
                    };
                    _animator.Start();
                }
            }

            public IMvxBindingContext BindingContext { get; set; }
            DiagramItem DiagramItem => BindingContext.DataContext as DiagramItem;
            
            void SetBindings() => this.CreateBindingSet<BarView, DiagramItem>()
                .Bind(_day).For(t => t.BindTextColor()).To(vm => vm.IsSelected).WithDictionaryConversion(new Dictionary<bool, Android.Graphics.Color>
                {
                    {true, Resources.GetColor(Resource.Color.bar_selected_color, null)},
                    {false, Resources.GetColor(Resource.Color.light_grey_color, null)}
                })
                .Bind(this).For(t => t.BarHeight).To(vm => vm.Height)
                .Apply();
            
            /// <summary>
            /// Toggling the item's IsSelected flows back through the binding and recolours the day
            /// label.
            /// </summary>
            void ViewItemOnClick(object sender, EventArgs e) => DiagramItem.IsSelected = !DiagramItem.IsSelected;
        }
    }
}
