/*
 * Binds the shared generic subscriber to this app's NotificationType.
 */
using Lucy.Core.Common.Models;

namespace Lucy.Core.Common.Services.Notifications
{
    public interface INotificationSubscriber : Braritra.Shared.Notifications.INotificationSubscriber<NotificationType>
    {
    }
}
