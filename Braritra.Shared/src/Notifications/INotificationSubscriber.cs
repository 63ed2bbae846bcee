/*
 * Registers a push channel for notifications on one platform using per-type templates, or
 * unregisters it from all of them; both calls are cancellable and report their outcome as
 * ResponseData.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Braritra.Shared.Rest.Models;

namespace Braritra.Shared.Notifications
{
    public interface INotificationSubscriber<TNotificationType>
        where TNotificationType : Enum
    {
        Task<ResponseData> RegisterForNotificationsAsync(string pushChannel, NotificationPlatform platform, NotificationTemplate<TNotificationType>[] templates, CancellationToken cancellationToken);

        Task<ResponseData> UnregisterFromAllNotificationsAsync(string pushChannel, CancellationToken cancellationToken);
    }
}
