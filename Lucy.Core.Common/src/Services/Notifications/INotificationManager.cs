/*
 * Binds the shared generic notification manager to this app's NotificationType.
 */
using Lucy.Core.Common.Models;

namespace Lucy.Core.Common.Services.Notifications
{
    public interface INotificationManager : Braritra.Shared.Notifications.INotificationManager<NotificationType>
    {
    }
}
