/*
 * Registers a push channel through the user service in three steps. First all existing
 * registrations for the channel are removed, then the non-CI templates are registered, then the CI
 * templates go to a separate endpoint. Each step runs only if the previous one succeeded, and the
 * first unsuccessful ResponseData is returned unchanged. Unregistering simply forwards to the user
 * service.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.LucyApi;
using Braritra.Shared.Notifications;
using Braritra.Shared.Rest.Models;

namespace Lucy.Core.Common.Services.Notifications
{
    public class NotificationSubscriber : INotificationSubscriber
    {
        private readonly IUserService _userService;

        public NotificationSubscriber(IUserService userService)
        {
            _userService = userService;
        }

        public async Task<ResponseData> RegisterForNotificationsAsync(string pushChannel, NotificationPlatform platform,
            NotificationTemplate<NotificationType>[] templates, CancellationToken cancellationToken)
        {
            // A failed unregister stops the process before any templates are registered.
            var unregisterResult = await _userService.UnregisterFromAllNotificationsAsync(pushChannel);
            if (!unregisterResult.IsSuccessful)
                return unregisterResult;

            // The two filters split the templates so each goes to exactly one call. Either array
            // may be empty, and its call is still made.
            var liveEnvironmentTemplates = templates.Where(t => !IsCINotificationType(t.Type)).ToArray();
            var liveEnvironmentResult = await _userService.RegisterForNotificationsAsync(pushChannel, platform, liveEnvironmentTemplates);
            if (!liveEnvironmentResult.IsSuccessful)
                return liveEnvironmentResult;

            var ciEnvironmentTemplates = templates.Where(t => IsCINotificationType(t.Type)).ToArray();
            return await _userService.RegisterForNotificationsCIAsync(pushChannel, platform, ciEnvironmentTemplates);
        }

        public Task<ResponseData> UnregisterFromAllNotificationsAsync(string pushChannel, CancellationToken cancellationToken)
        {
            return _userService.UnregisterFromAllNotificationsAsync(pushChannel);
        }

        /// <summary>
        /// Types listed here go to the CI endpoint. Every other type, including all care team, note
        /// and to-do alerts, goes to the live endpoint.
        /// </summary>
        private static bool IsCINotificationType(NotificationType type)
        {
            return type == NotificationType.WetnessScoreChanged
                || type == NotificationType.HardwareConnectionChanged
                || type == NotificationType.DiaperChangeCrud
                || type == NotificationType.HardwareConnectionGood
                || type == NotificationType.DiaperChanged
                || type == NotificationType.AlertLightlyWetDiaper
                || type == NotificationType.AlertWetDiaper
                || type == NotificationType.AlertConsiderChangingDiaper
                || type == NotificationType.AlertHardwareConnectionError
                || type == NotificationType.AlertStripDetachedFromTransmitter
                || type == NotificationType.AlertSomeUrineOverdue;
        }
    }
}
