/*
 * Shared base for MvvmCross fragments that keeps the hosting AppCompat activity's chrome in step
 * with the visible fragment. Creating the view resets the status bar icons. A subclass that calls
 * SetToolbar gets its toolbar installed as the support action bar with a tinted up arrow. Both the
 * arrow and the toolbar's navigation click go to the activity's back handling. Appear and
 * disappear logging and analytics happen only for fragments whose HasBackButton is true.
 */
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;
using Braritra.Shared.Logging;
using Android.OS;
using Android.Views;
using MvvmCross;
using MvvmCross.Droid.Support.V4;
using Lucy.Droid.Common.Utils;

namespace Lucy.Droid.Common.Views.Base
{
    /// <summary>
    /// Base Fragment calls SetBackButton(true) on Resume and SetBackButton(false) on Stop.
    /// Every Fragment can specify if it should show back button by changing HasBackButton property.
    ///
    /// It also exposes OnBackPressed, which by default returns false.
    /// Fragments can override their behavior by overriding function.
    /// </summary>
    public class BaseFragment : MvxFragment
    {
        /// <summary>
        /// Resolved from the MvvmCross IoC container in the constructor, so the service must be
        /// registered before any subclass is created.
        /// </summary>
        private readonly ILogService _logService;
        private bool _hasBackButton;

        /// <summary>
        /// Stays null unless SetToolbar finds a view with the toolbar id; OnDestroy checks it
        /// before unsubscribing.
        /// </summary>
        protected Toolbar Toolbar;

        protected virtual bool HasBackButton
        {
            get => _hasBackButton;
            // Setting this also sets HasOptionsMenu, so OnOptionsItemSelected receives the up
            // button only for fragments that turned the back button on.
            set => HasOptionsMenu = _hasBackButton = value;
        }

        protected virtual int StatusBackgroundResId => Resource.Drawable.window_background;

        protected BaseFragment()
        {
            _logService = Mvx.IoCProvider.Resolve<ILogService>();
        }

        public virtual bool OnBackPressed()
        {
            return false;
        }

        /// <summary>
        /// SetStatusBarLight runs with its default of false, so every new view clears
        /// LightStatusBar whatever an earlier fragment set.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            SetStatusBarLight();
            return view;
        }

        public override void OnDestroy()
        {
            if (Toolbar != null)
            {
                Toolbar.NavigationClick -= ToolbarOnNavigationClick;
            }
            base.OnDestroy();
        }

        public override void OnStop()
        {
            base.OnStop();

            if (HasBackButton)
            {
                SetBackButton(false);
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            if (HasBackButton)
            {
                SetBackButton(true);
                _logService.Info($"Page will appear: {GetType().Name}");
                AnalyticsHelper.TrackEvent($"Page: {GetType().Name}");
            }
        }

        public override void OnPause()
        {
            if (HasBackButton)
            {
                _logService.Info($"Page will disappear: {GetType().Name}");
            }
            base.OnPause();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home is the action bar's up button. It is sent to the activity as back and reported
            // as handled, even when Activity is null.
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                Activity?.OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected virtual void SetBackButton(bool show)
        {
            // The host must be an AppCompatActivity with a support action bar; otherwise the cast
            // or the action bar access throws.
            var activity = (AndroidX.AppCompat.App.AppCompatActivity)Activity;
            activity.SupportActionBar.SetDisplayHomeAsUpEnabled(show);
            activity.SupportActionBar.SetDisplayShowHomeEnabled(show);
        }

        /// <summary>
        /// The toolbar must become the support action bar before SupportActionBar can take the
        /// tinted arrow. The empty title keeps the activity label off the toolbar.
        /// </summary>
        protected void SetToolbar(View view)
        {
            Toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);
            if (Toolbar == null)
            {
                return;
            }

            SetupToolbarBackground();
            ((AndroidX.AppCompat.App.AppCompatActivity) Activity).SetSupportActionBar(Toolbar);

            var arrowColor = Resources.GetColor(Resource.Color.toolbar_arrow, null);
            var upArrow = DrawableCompat.Wrap(ContextCompat.GetDrawable(Context, Resource.Drawable.ic_arrow_left));
            DrawableCompat.SetTint(upArrow, arrowColor);
            ((AndroidX.AppCompat.App.AppCompatActivity) Activity).SupportActionBar.SetHomeAsUpIndicator(upArrow);

            Toolbar.NavigationClick += ToolbarOnNavigationClick;
            Toolbar.Title = string.Empty;
        }

        protected virtual void SetupToolbarBackground()
        {
            Toolbar.SetBackgroundResource(Resource.Drawable.toolbar_background);
        }

        private void ToolbarOnNavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
            Activity.OnBackPressed();
        }

        private void SetStatusBarLight(bool light = false)
        {
            if (light)
            {
                Activity.SetLightStatusBar();
            }
            else
            {
                Activity.ClearLightStatusBar();
            }
        }
    }
}
