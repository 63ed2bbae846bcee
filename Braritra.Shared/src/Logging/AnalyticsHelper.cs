/*
 * Writes usage events through the static Serilog logger, each tagged with the user id held in one
 * static field. SetUserId and ClearUserId change that field, and every TrackEvent overload ends in
 * the tuple form, which flattens its pairs into one text.
 */
using System.Linq;
using Braritra.Shared.Models;
using Serilog;

namespace Braritra.Shared.Logging
{
    /// <summary>
    /// Records usage events in the log, with the signed-in user they belong to.
    /// </summary>
    public static class AnalyticsHelper
    {
        /// <summary>
        /// Shared by all callers and threads; it is null until SetUserId runs and again after
        /// ClearUserId, and events then log a null user.
        /// </summary>
        private static string _userId;

        public static void SetUserId(string userId)
        {
            _userId = userId;
        }

        public static void ClearUserId()
        {
            _userId = null;
        }

        public static void TrackEvent(string eventName, params (string Key, string Value)[] properties)
        {
            // Example: ("A","1") and ("B",null) give "A=1, B="; no pairs give an empty string.
            var details = string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
            Log.Information("Analytics event {EventName} user {UserId} {Properties}", eventName, _userId, details);
        }

        public static void TrackEvent(string eventName, int? itemId)
        {
            TrackEvent(eventName, ("ItemId", itemId?.ToString()));
        }

        public static void TrackCrudEvent<T>(T item, CrudAction action, int? itemId, params (string Key, string Value)[] properties)
        {
            // The name is the type name, a space and the action's name; the item id pair goes
            // before the caller's pairs.
            TrackEvent($"{typeof(T).Name} {action}", properties.Prepend(("ItemId", itemId?.ToString())).ToArray());
        }
    }
}
