/*
 * Hosts the onboarding flow: an activity that puts an OnboardingRootView fragment into its
 * container, and page fragments that MvvmCross places as tabs in a pager inside that root view.
 * The activity builds the root fragment only on a fresh launch and gives it the activity's own
 * view model. Each page inflates its layout with bindings.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Lucy.Droid.Common.R;
using Lucy.Droid.Views.Alarm.OneSignal;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Lucy.Core.ViewModels.Onboarding;
using Lucy.Droid.Common.Views.Base;
using Lucy.Droid.Common.Utils;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Droid.Support.V4;

namespace Lucy.Droid.Views.Onboarding
{
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        ResizeableActivity = true,
        ScreenOrientation = ScreenOrientation.Portrait,
        Theme = "@style/Theme.Lucy.BeforeLogin")]
    [MvxActivityPresentation]
    public class OnboardingActivity : BaseAppCompatActivity<OnboardingRootViewModel>
    {
        /// <summary>
        /// Colour resource passed to SetStatusBarBackground each time the activity is created.
        /// </summary>
        private readonly int _defaultStatusBarColor = Resource.Color.white_trans;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.fragment_container);
            SetStatusBarBackground(_defaultStatusBarColor);
            Title = null;

            // A null bundle means a first launch. On recreation the fragment manager restores the
            // earlier fragment, so adding another here would stack a duplicate in the container.
            if (bundle == null)
            {
                // The fragment shares the activity's view model, so both bind to the same
                // onboarding state.
                var fragment = new OnboardingRootView { DataContext = ViewModel };
                SupportFragmentManager.BeginTransaction().Add(Resource.Id.fragmentHostViewContainer, fragment).Commit();
            }
        }
    }

    /// <summary>
    /// MvvmCross presents this fragment as a tab, using the tabs and pager ids found inside an
    /// OnboardingRootView host.
    /// </summary>
    [MvxTabLayoutPresentation(
        TabLayoutResourceId = Resource.Id.tabs,
        ViewPagerResourceId = Resource.Id.pager,
        FragmentHostViewType = typeof(OnboardingRootView))
    ]
    public class OnBoardingPageView : MvxFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflating with no parent means the layout's root params are not resolved against the
            // container.
            return this.BindingInflate(Resource.Layout.fragment_onboarding_page, null);
        }
    }
}
