/*
 * Converts strings to notification types, gives the template headers for each type, and builds
 * NotificationDetails from a type, an optional payload and whether the app is in the foreground.
 */
using System;
using System.Collections.Generic;

namespace Braritra.Shared.Notifications
{
    public interface INotificationTypeResolver<TNotificationType>
        where TNotificationType : Enum
    {
        NotificationDetails GetNotificationDetails(TNotificationType notificationType, string payload = null, bool appInForeground = false);

        Dictionary<string, string> GetTemplateHeaders(TNotificationType notificationType);

        TNotificationType NotificationTypeFromString(string type);
    }
}
