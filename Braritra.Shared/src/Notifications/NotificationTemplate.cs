using System;

namespace Braritra.Shared.Notifications
{
    /// <summary>
    /// A push template registered with the service for one notification type.
    /// </summary>
    public class NotificationTemplate<TNotificationType>
        where TNotificationType : Enum
    {
        /// <summary>
        /// Settable after construction. Until set, it holds the enum's zero value.
        /// </summary>
        public TNotificationType Type { get; set; }
    }
}
