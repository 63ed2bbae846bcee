/*
 * Static helpers for an activity in three groups. Back-stack helpers walk the support fragment
 * manager's entries from the top down, fetching each fragment with GetFragmentByIndex and dropping
 * it with RemoveFragment. System UI helpers read the decor view's visibility flags, change only
 * the bits they name and write them back, so other bits survive. Dialog sizing scales a pixel
 * width by the screen's height-to-width ratio.
 */
using System;
using Android.App;
using Android.Util;
using AndroidX.Fragment.App;
using Android.Views;
using MvvmCross.Droid.Support.V4;

namespace Lucy.Droid.Common.Utils
{
    public static class ActivityHelper
    {
        /// <summary>
        /// Removes positionTo entries from the top. For example, 5 entries and positionTo 2 give
        /// positionFrom 3, so indices 4 and 3 go and 3 entries remain. If positionTo exceeds the
        /// entry count, nothing is removed. Zero or negative also removes nothing, since the loop
        /// never runs.
        /// </summary>
        public static void ChangeFragmentByPosition(FragmentActivity activity, int positionTo)
        {
            var positionFrom = activity.SupportFragmentManager.BackStackEntryCount - positionTo;
            if (positionFrom < 0)
            {
                return;
            }

            for (var i = activity.SupportFragmentManager.BackStackEntryCount - 1; i >= positionFrom; i--)
            {
                var fragment = activity.SupportFragmentManager.GetFragmentByIndex(i);
                activity.SupportFragmentManager.RemoveFragment(fragment);
            }
        }

        /// <summary>
        /// Pops from the top until it reaches a fragment whose view model's exact runtime type
        /// equals viewModelToPopTo, and that fragment stays. Fragments that aren't MvxFragment, or
        /// that have no view model, never match a non-null type and are removed. If nothing
        /// matches, every entry goes.
        /// </summary>
        public static void ChangeFragmentByViewModelType(FragmentActivity activity, Type viewModelToPopTo)
        {
            for (var i = activity.SupportFragmentManager.BackStackEntryCount - 1; i >= 0; i--)
            {
                var fragment = activity.SupportFragmentManager.GetFragmentByIndex(i);
                if ((fragment as MvxFragment)?.ViewModel?.GetType() == viewModelToPopTo)
                {
                    break;
                }

                activity.SupportFragmentManager.RemoveFragment(fragment);
            }
        }

        /// <summary>
        /// Clears each bit that SetFullScreenVisibility sets, bringing the bars back while leaving
        /// bits such as LightStatusBar as they were.
        /// </summary>
        public static void ClearFullScreenVisibility(this Activity activity)
        {
            var flags = (int)activity.Window.DecorView.SystemUiVisibility;
            flags &= ~(int)SystemUiFlags.Fullscreen;
            flags &= ~(int)SystemUiFlags.LayoutHideNavigation;
            flags &= ~(int)SystemUiFlags.LayoutFullscreen;
            flags &= ~(int)SystemUiFlags.ImmersiveSticky;
            flags &= ~(int)SystemUiFlags.HideNavigation;
            flags |= (int)SystemUiFlags.Visible;

            activity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)flags;
        }

        public static void ClearLightStatusBar(this Activity activity)
        {
            var flags = (int)activity.Window.DecorView.SystemUiVisibility;
            flags &= ~(int)SystemUiFlags.LightStatusBar;
            activity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)flags;
        }

        /// <summary>
        /// Keeps the screen's proportions. With a 1080x2160 screen and a 24 px margin, the width is
        /// 1032 and the ratio 2.0, so the height is 2064, truncated by the int cast.
        /// </summary>
        public static int InfoDialogHeightPixels(this Activity activity)
        {
            var width = activity.InfoDialogWidthPixels();
            return (int)(width * activity.ScreenAspectRatio());
        }

        public static int InfoDialogWidthPixels(this Activity activity)
        {
            var margin = activity.Resources.GetDimensionPixelSize(Resource.Dimension.home_info_dialog_margin);
            return activity.Resources.DisplayMetrics.WidthPixels - (margin * 2);
        }

        /// <summary>
        /// Scales the full screen width rather than the margin-reduced width, so the result comes
        /// to about the screen height itself.
        /// </summary>
        public static int CustomDialogHeightPixels(this Activity activity)
        {
            var width = activity.Resources.DisplayMetrics.WidthPixels;
            return (int)(width * activity.ScreenAspectRatio());
        }

        public static int CustomDialogWidthPixels(this Activity activity)
        {
            var margin = activity.Resources.GetDimensionPixelSize(Resource.Dimension.custom_dialog_left_margin);
            return activity.Resources.DisplayMetrics.WidthPixels - (margin * 2);
        }

        public static void PopAll(FragmentActivity activity)
        {
            for (var i = activity.SupportFragmentManager.BackStackEntryCount - 1; i >= 0; i--)
            {
                var fragment = activity.SupportFragmentManager.GetFragmentByIndex(i);
                activity.SupportFragmentManager.RemoveFragment(fragment);
            }
        }

        /// <summary>
        /// The float cast avoids integer division: 1920/1080 would give 1, while this gives about
        /// 1.78.
        /// </summary>
        public static float ScreenAspectRatio(this Activity activity)
        {
            var dm = activity.Resources.DisplayMetrics;
            return (float)dm.HeightPixels / dm.WidthPixels;
        }

        /// <summary>
        /// The layout flags let content draw behind the bars, and Fullscreen and HideNavigation
        /// hide the bars. ImmersiveSticky lets a swipe show them briefly without clearing these
        /// flags.
        /// </summary>
        public static void SetFullScreenVisibility(this Activity activity)
        {
            var flags = (int) activity.Window.DecorView.SystemUiVisibility;
            flags &= ~(int)SystemUiFlags.Visible;
            flags |= (int)SystemUiFlags.LayoutHideNavigation;
            flags |= (int)SystemUiFlags.LayoutFullscreen;
            flags |= (int)SystemUiFlags.Fullscreen;
            flags |= (int)SystemUiFlags.ImmersiveSticky;
            flags |= (int)SystemUiFlags.HideNavigation;
            activity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)flags;
        }

        public static void SetLightStatusBar(this Activity activity)
        {
            var flags = (int)activity.Window.DecorView.SystemUiVisibility;
            flags |= (int)SystemUiFlags.LightStatusBar;
            activity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)flags;
        }
    }
}
