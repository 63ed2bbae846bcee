using System.Globalization;

namespace Lucy.Core.Common.Utilities
{
    /// <summary>
    /// The date and time formats of the app, in the culture of the texts.
    /// </summary>
    public static class LucyFormat
    {
        public const string Date = "d MMM yyyy";

        public const string Time = "HH:mm";

        public const string DateTime = "d MMM yyyy, HH:mm";

        public const string DayOfTheWeekWithTime = "dddd, HH:mm";

        /// <summary>
        /// Null gives an empty string. Month and day names follow the current culture.
        /// </summary>
        public static string Compose(string format, System.DateTime? value)
        {
            return value?.ToString(format, CultureInfo.CurrentCulture) ?? string.Empty;
        }
    }
}
