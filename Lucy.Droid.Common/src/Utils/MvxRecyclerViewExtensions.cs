/*
 * Reports whether an MvvmCross recycler view holds more items than fit fully on screen.
 */
using AndroidX.RecyclerView.Widget;
using MvvmCross.Binding.Extensions;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Lucy.Droid.Common.Utils
{
    public static class MvxRecyclerViewExtensions
    {
        public static bool IsScrollable(this MvxRecyclerView recyclerView)
        {
            var layoutManager = (LinearLayoutManager)recyclerView.GetLayoutManager();
            var adapter = recyclerView.Adapter;
            if (layoutManager == null || adapter == null)
            {
                return false;
            }
            
            // Compares the fully visible span with the item count: positions 0 to 3 visible out of
            // 6 items gives 3 < 5, so the list is scrollable.
            return layoutManager.FindLastCompletelyVisibleItemPosition() - layoutManager.FindFirstCompletelyVisibleItemPosition() < adapter.ItemsSource.Count() - 1;
        }
    }
}
