using System;
using System.Threading.Tasks;

namespace Braritra.Shared.Notifications
{
    /// <summary>
    /// Service used for listening and registering for platform notifications
    /// </summary>
    public interface INotificationManager<in TNotificationType>
        where TNotificationType : Enum
    {
        bool IsRegistered { get; }

        /// <summary>
        /// All requested types go in one array and are registered in a single call.
        /// </summary>
        Task<bool> RegisterAsync(TNotificationType[] notificationTypes);

        Task UnregisterAsync();

        Task<bool> CheckUINotificationsAllowedAsync();

        void SetPushChannel(string pushChannel);
    }
}
