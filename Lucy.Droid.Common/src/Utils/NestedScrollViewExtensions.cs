/*
 * Reports whether a nested scroll view's first child, plus the view's vertical padding, is taller
 * than the view.
 */
using AndroidX.Core.Widget;

namespace Lucy.Droid.Common.Utils
{
    public static class NestedScrollViewExtensions
    {
        public static bool IsScrollable(this NestedScrollView scrollView)
        {
            // Needs a child at index 0 and measured heights.
            var childHeight = scrollView.GetChildAt(0).Height + scrollView.PaddingTop + scrollView.PaddingBottom;
            return scrollView.Height < childHeight;
        }
    }
}
