using System;
using System.Collections.Generic;

namespace Lucy.Core.ViewModels.ToDo
{
	public class ToDoListComparer : IComparer<IToDoListItem>
	{
		public int Compare(IToDoListItem x, IToDoListItem y)
		{
			switch (x)
			{
				// The today section comes before everything, then done items go last; reaching
				// CompareOtherItems means both items are upcoming.
				case ToDoListItem itemOne when y is ToDoListItem itemTwo:
					if (!itemOne.IsTodaySection && itemTwo.IsTodaySection)
					{
						return 1;
					}
					if (itemOne.IsTodaySection && !itemTwo.IsTodaySection)
					{
						return -1;
					}
					if (itemOne.IsTodaySection && itemTwo.IsTodaySection)
					{
						return CompareTodayItems(itemOne, itemTwo);
					}
					if (itemOne.IsDoneSection && !itemTwo.IsDoneSection)
					{
						return 1;
					}
					if (!itemOne.IsDoneSection && itemTwo.IsDoneSection)
					{
						return -1;
					}
					if (itemOne.IsDoneSection && itemTwo.IsDoneSection)
					{
						return CompareDoneItems(itemOne, itemTwo);
					}
					return CompareOtherItems(itemOne, itemTwo);
				// Example: an upcoming item sorts after the Today and Upcoming headers but before
				// the Done header, since only the last test fails and -1 is returned.
				case ToDoListItem itemOne when y is ToDoListHeader headerTwo:
					if (headerTwo.Type == ToDoHeaderType.Today)
					{
						return 1;
					}
					if (headerTwo.Type == ToDoHeaderType.Upcoming && !itemOne.IsTodaySection)
					{
						return 1;
					}
					if (headerTwo.Type == ToDoHeaderType.Done && itemOne.IsDoneSection)
					{
						return 1;
					}
					return -1;
				// This mirrors the case above with the signs flipped, so swapping the arguments
				// flips the result.
				case ToDoListHeader headerOne when y is ToDoListItem itemTwo:
					if (headerOne.Type == ToDoHeaderType.Today)
					{
						return -1;
					}
					if (headerOne.Type == ToDoHeaderType.Upcoming && !itemTwo.IsTodaySection)
					{
						return -1;
					}
					if (headerOne.Type == ToDoHeaderType.Done && itemTwo.IsDoneSection)
					{
						return -1;
					}
					return 1;
				case ToDoListHeader headerOne when y is ToDoListHeader headerTwo:
					return headerOne.Type - headerTwo.Type;
			}
			// Nulls, or pairs of other IToDoListItem types, compare as equal.
			return 0;
		}

		private int CompareTodayItems(ToDoListItem x, ToDoListItem y)
		{
			// Overdue items will always be on top.
			if (x.IsOverdue && !y.IsOverdue)
			{
				return -1;
			}
			if (!x.IsOverdue && y.IsOverdue)
			{
				return 1;
			}

			// Items with time will be above items without.
			if (x.HasTime && !y.HasTime)
			{
				return -1;
			}
			if (!x.HasTime && y.HasTime)
			{
				return 1;
			}

			// Compare dates.
			if (x.Date.Value < y.Date.Value)
			{
				return -1;
			}
			if (x.Date.Value > y.Date.Value)
			{
				return 1;
			}

			// Compare creation dates.
			return y.CreatedDate.CompareTo(x.CreatedDate);
		}

		private int CompareOtherItems(ToDoListItem x, ToDoListItem y)
		{
			// Put items that don't have dates at the top of the group.
			if (!x.Date.HasValue && y.Date.HasValue)
			{
				return -1;
			}
			if (x.Date.HasValue && !y.Date.HasValue)
			{
				return 1;
			}
			if (!x.Date.HasValue && !y.Date.HasValue)
			{
				// Dateless items are ordered among themselves with the newest created first.
				return y.CreatedDate.CompareTo(x.CreatedDate);
			}

			// Example: items at 10:00 and 08:00 on the same day tie here on the day alone, so
			// timed versus all-day is checked before the full times.
			var dateCompareResult = x.Date.Value.Date.CompareTo(y.Date.Value.Date);

			// Compare only days.
			if (dateCompareResult < 0)
			{
				return -1;
			}
			if (dateCompareResult > 0)
			{
				return 1;
			}

			// Items with time will go above all-day items on the same day.
			if (x.HasTime && !y.HasTime)
			{
				return -1;
			}
			if (!x.HasTime && y.HasTime)
			{
				return 1;
			}

			dateCompareResult = x.Date.Value.CompareTo(y.Date.Value);

			// Compare the dates if items have time and are on the same day.
			if (dateCompareResult < 0)
			{
				return -1;
			}
			if (dateCompareResult > 0)
			{
				return 1;
			}

			// Compare creation dates.
			return y.CreatedDate.CompareTo(x.CreatedDate);
		}

		private int CompareDoneItems(ToDoListItem x, ToDoListItem y)
		{
			// The most recently completed item comes first; CompletedDate is taken from
			// ModifiedDateTime for done items.
			return y.CompletedDate.Value.CompareTo(x.CompletedDate.Value);
		}
	}
}
