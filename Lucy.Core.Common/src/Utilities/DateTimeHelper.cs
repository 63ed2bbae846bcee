/*
 * Gives the current UTC time with seconds and sub-second parts cut off, so 10:42:59.9 becomes
 * 10:42:00.
 */
using System;

namespace Lucy.Core.Common.Utilities
{
    public static class DateTimeHelper
    {
        public static DateTime UtcNowRoundedToMinutes
        {
            get
            {
                var date = DateTime.UtcNow;
                return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0, DateTimeKind.Utc);
            }
        }
    }
}
