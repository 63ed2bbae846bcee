/*
 * Publishes an AppStateMessage when the app goes to the background or the foreground. On return to
 * the foreground it also fetches the family's last-updated timestamps for listeners of
 * TimestampsFetchedMessage. Each override calls the base first and then publishes AppState, so the
 * message carries whatever state the base has set.
 */
using Braritra.Shared.AppState;
using Braritra.Shared.Logging;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Messages;
using Lucy.Core.Services.LucyApi;
using MvvmCross.Plugin.Messenger;

namespace Lucy.Core.Services.Misc
{
    public class AppStateService : AppStateServiceBase
    {
        private readonly IFamilyGroupService _familyGroupService;
        private readonly IMvxMessenger _messenger;

        public AppStateService(ILogService logService, IMvxMessenger messenger, IFamilyGroupService familyGroupService) : base(logService)
        {
            _messenger = messenger;
            _familyGroupService = familyGroupService;
        }
        public override void EnteredBackground()
        {
            base.EnteredBackground();

            _messenger.Publish(new AppStateMessage(this, AppState));
        }

        /// <summary>
        /// Because this is async void, callers do not wait for the timestamp fetch. A failure is
        /// only logged here and is never returned.
        /// </summary>
        public override async void EnteredForeground()
        {
            base.EnteredForeground();

            _messenger.Publish(new AppStateMessage(this, AppState));

            // The network call is skipped when no one subscribes to TimestampsFetchedMessage,
            // because the result would have no consumer.
            if (!_messenger.HasSubscriptionsFor<TimestampsFetchedMessage>())
                return;

            var response = await _familyGroupService.GetLastUpdatedTimestamps();

            if (response.IsSuccessful)
            {
                _messenger.Publish(new TimestampsFetchedMessage(this, response.Value));
            }
            else
            {
                LogService.Warn(response.Error, "Could not fetch last updated timestamps after entering foreground");
            }
        }
    }
}
