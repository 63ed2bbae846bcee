using System;
using Lucy.Core.Common.Models;

namespace Lucy.Core.Common.Utilities
{
    public static class TodoHelper
    {
        /// <summary>
        /// The to-do's date in local time; a to-do without a time holds its local date as it is.
        /// </summary>
        public static DateTime? GetDate(this ToDoModel toDo)
        {
            if (toDo.Date == null)
            {
                return null;
            }

            // A timed to-do is taken as UTC, and ToLocalTime treats an Unspecified kind as UTC
            // too. Without a time, only the Kind is set to Local, so the calendar date never
            // shifts.
            return toDo.HasTime ? toDo.Date.Value.ToLocalTime() : DateTime.SpecifyKind(toDo.Date.Value, DateTimeKind.Local);
        }

        /// <summary>
        /// An open to-do whose date is past: its time, or the whole day when it has no time.
        /// </summary>
        public static bool IsOverdue(this ToDoModel toDo)
        {
            var date = toDo.GetDate();
            if (toDo.Done || date == null)
            {
                return false;
            }

            // A to-do without a time dated today is overdue only from tomorrow. A to-do at 09:00
            // today is overdue from 09:00.
            return toDo.HasTime ? date.Value < DateTime.Now : date.Value.Date < DateTime.Today;
        }

        /// <summary>
        /// An open to-do for today that is not overdue yet.
        /// </summary>
        public static bool IsToday(this ToDoModel toDo)
        {
            // A timed to-do earlier today counts as overdue, not as today.
            return !toDo.Done && toDo.GetDate()?.Date == DateTime.Today && !toDo.IsOverdue();
        }
    }
}
