/*
 * Snap helper for horizontal lists that lines up the chosen item's left edge with the list's start
 * padding instead of centring it. FindSnapView picks the start item, and
 * CalculateDistanceToFinalSnap gives the horizontal offset to that item's start. A fling moves at
 * most one item forward or back from that view.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Lucy.Droid.Common.Utils
{
    public class LeftSnapRecyclerViewHelper : LinearSnapHelper
    {
        /// <summary>
        /// Created lazily from the first layout manager seen and reused for every later call.
        /// </summary>
        private OrientationHelper _horizontalHelper;

        public override View FindSnapView(RecyclerView.LayoutManager layoutManager)
        {
            return GetStartView(
                layoutManager as LinearLayoutManager,
                GetHorizontalHelper(layoutManager));
        }

        public override int[] CalculateDistanceToFinalSnap(RecyclerView.LayoutManager layoutManager, View targetView)
        {
            var result = new int[2];
            result[0] = DistanceToStart(targetView, GetHorizontalHelper(layoutManager));
            // The vertical distance is always zero; snapping is horizontal only.
            result[1] = 0;
            return result;
        }

        public override int FindTargetSnapPosition(RecyclerView.LayoutManager layoutManager, int velocityX, int velocityY)
        {
            var startView = FindSnapView(layoutManager);
            if (startView == null)
            {
                return RecyclerView.NoPosition;
            }

            var currentPosition = layoutManager.GetPosition(startView);
            // Zero velocity counts as forward. Results stay within the list: with 5 items, forward
            // from position 3 gives 4, and backward from position 1 gives 0.
            if (velocityX >= 0)
            {
                if (currentPosition + 1 >= layoutManager.ItemCount - 1)
                {
                    return layoutManager.ItemCount - 1;
                }
                
                return currentPosition + 1;
            }
            
            if (currentPosition - 1 <= 0)
            {
                return 0;
            }
            
            return currentPosition - 1;
        }

        private static View GetStartView(LinearLayoutManager layoutManager,
            OrientationHelper helper)
        {
            var firstVisiblePosition = layoutManager.FindFirstVisibleItemPosition();
            var lastCompletelyVisiblePosition = layoutManager.FindLastCompletelyVisibleItemPosition();
            var lastItemPosition = layoutManager.ItemCount - 1;

            if (firstVisiblePosition != RecyclerView.NoPosition)
            {
                var child = layoutManager.FindViewByPosition(firstVisiblePosition);
                // If less than half of the first visible item is still on screen, the next item is
                // used; for example, a 200 px item whose end is at 80 px. Otherwise, when the last
                // item is fully visible the list is at its end, so the last item is used.
                if (helper.GetDecoratedEnd(child) < helper.GetDecoratedMeasurement(child) / 2)
                {
                    child = layoutManager.FindViewByPosition(firstVisiblePosition + 1);
                }
                else if (lastCompletelyVisiblePosition == lastItemPosition)
                {
                    child = layoutManager.FindViewByPosition(lastItemPosition);
                }

                return child;
            }

            return null;
        }

        private static int DistanceToStart(View targetView, OrientationHelper helper)
        {
            // Offset from the start padding to the item's decorated left edge; it is positive when
            // the item sits past the padding.
            return helper.GetDecoratedStart(targetView) - helper.StartAfterPadding;
        }

        private OrientationHelper GetHorizontalHelper(RecyclerView.LayoutManager layoutManager)
        {
            return _horizontalHelper ??=
                OrientationHelper.CreateHorizontalHelper(layoutManager);
        }
    }
}
