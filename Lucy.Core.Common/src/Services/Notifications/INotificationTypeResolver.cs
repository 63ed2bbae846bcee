/*
 * Binds the shared generic type resolver to this app's NotificationType.
 */
using Lucy.Core.Common.Models;

namespace Lucy.Core.Common.Services.Notifications
{
    public interface INotificationTypeResolver : Braritra.Shared.Notifications.INotificationTypeResolver<NotificationType>
    {
    }
}
