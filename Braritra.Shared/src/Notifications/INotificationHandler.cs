/*
 * Receives a remote notification already classified as an enum value, along with its details, for
 * processing.
 */
using System;

namespace Braritra.Shared.Notifications
{
    public interface INotificationHandler<TNotificationType>
        where TNotificationType : Enum
    {
        void ProcessRemoteNotification(TNotificationType notificationType, NotificationDetails notificationDetails);
    }
}
