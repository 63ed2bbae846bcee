/*
 * Maps a text back to an enum value by reflection over the enum's public static fields, ignoring
 * case.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Braritra.Shared.Utilities
{
    public static class EnumHelper
    {
        /// <summary>
        /// Finds the value whose <see cref="EnumMemberAttribute"/> value (or name) is <paramref name="value"/>.
        /// </summary>
        public static T GetEnumFromEnumMemberValue<T>(string value, T defaultValue) where T : struct, Enum
        {
            // A field with an EnumMember value is matched only by that value, never by its name.
            var field = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => string.Equals(f.GetCustomAttribute<EnumMemberAttribute>()?.Value ?? f.Name, value, StringComparison.OrdinalIgnoreCase));

            // No match returns defaultValue rather than throwing.
            return field == null ? defaultValue : (T)field.GetValue(null);
        }
    }
}
