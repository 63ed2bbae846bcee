using System.Collections.Generic;

namespace Braritra.Shared.Utilities
{
    public static class ListExtensions
    {
        /// <summary>
        /// Binary search in a sorted list: the index of an item equal to <paramref name="item"/>,
        /// or else the index at which it is to be inserted to keep the list sorted.
        /// </summary>
        public static int Search<T>(this IList<T> list, T item, IComparer<T> comparer)
        {
            // An empty list gives high = -1, so the loop is skipped and 0 is returned.
            var low = 0;
            var high = list.Count - 1;

            while (low <= high)
            {
                // Written this way so that low + high cannot overflow on very large counts.
                var middle = low + (high - low) / 2;
                var comparison = comparer.Compare(list[middle], item);

                // With duplicates this may return any of the equal items, not the first.
                if (comparison == 0)
                    return middle;

                if (comparison < 0)
                    low = middle + 1;
                else
                    high = middle - 1;
            }

            // Here low is the insertion point. For example, searching 4 in [1, 3, 5] ends with low
            // = 2.
            return low;
        }
    }
}
