using System;
using System.Linq;

namespace Lucy.Core.Common.Utilities
{
    public static class UsernameInitialsHelper
    {
        /// <summary>
        /// The first letters of the first and the last word of a name, in capitals.
        /// </summary>
        public static string GetInitials(this string name)
        {
            // Only spaces split words, so a tab stays inside a word. "ab cd ef" gives "AE", "ab"
            // gives "A", and null or blank gives "".
            var words = (name ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return string.Empty;
            }

            var initials = words.Length == 1 ? words[0].Substring(0, 1) : $"{words.First()[0]}{words.Last()[0]}";
            return initials.ToUpperInvariant();
        }
    }
}
