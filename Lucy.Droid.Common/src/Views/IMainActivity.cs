/*
 * Contract for the hosting main activity. It lets views toggle bottom navigation, soft input,
 * status bar, child styling, full screen and the scrolling container, and request layouts.
 */
using Android.Views;

namespace Lucy.Droid.Common.Views
{
    public interface IMainActivity
    {
        void EnableBottomNavigation(bool enable);
        void SetSoftInputMode(SoftInput softInput = SoftInput.AdjustPan);
        void CustomStatusBarVisibility(bool enable);
        void EnableChildSettings(bool enable, int childBackgroundResId, bool childLightColor = true);
        void EnableFullScreenActivity(bool enable);
        void EnableScrollingFragmentContainer(bool enable);
        void RequestLayouts();
    }
}
