/*
 * Builds the notification types to register for from the user's alert settings. A fixed base of
 * seventeen types is always included, and each setting that is on appends its alert type. The
 * settings overload reads seven flags from ILocalSettings and passes them in order to the bool
 * overload, which builds the list.
 */
using System.Collections.Generic;
using System.Linq;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Storage;

namespace Lucy.Core.Common.Services.Notifications
{
    /// <summary>
    /// The notification types to register for: the silent updates and care team news always, the alerts the user keeps on.
    /// </summary>
    public static class NotificationHelper
    {
        public static NotificationType[] GetDesiredNotificationTypes(ILocalSettings localSettings)
        {
            // The argument order must match the bool parameters exactly, because all seven are
            // bool and a swap would still compile; ToArray turns the list into an array.
            return GetDesiredNotificationTypes(
                localSettings.AlertNewToDo,
                localSettings.AlertNewNote,
                localSettings.AlertLightlyWetDiaper,
                localSettings.AlertWetDiaper,
                localSettings.AlertConsiderChangingDiaper,
                localSettings.AlertErrors,
                localSettings.AlertSomeUrineOverdue).ToArray();
        }

        public static IEnumerable<NotificationType> GetDesiredNotificationTypes(bool newToDo, bool newNote, bool lightlyWetDiaper,
            bool wetDiaper, bool considerChangingDiaper, bool errors, bool someUrineOverdue)
        {
            // The base types are added regardless of settings and come first in the list.
            var types = new List<NotificationType>
            {
                NotificationType.NoteCrud,
                NotificationType.ToDoCrud,
                NotificationType.NewCareTeamAssociated,
                NotificationType.CareTeamUpdate,
                NotificationType.WetnessScoreChanged,
                NotificationType.HardwareConnectionChanged,
                NotificationType.DiaperChangeCrud,
                NotificationType.HardwareConnectionGood,
                NotificationType.DiaperChanged,
                NotificationType.AlertCareTeamYouWereRemoved,
                NotificationType.AlertCareTeamMemberRemoved,
                NotificationType.AlertCareTeamDismissed,
                NotificationType.AlertCareTeamYouAreOwner,
                NotificationType.AlertCareTeamOwnerChanged,
                NotificationType.AlertCareTeamMemberJoined,
                NotificationType.AlertCareTeamMemberLeft,
                NotificationType.AlertCareTeamInviteSent
            };

            // Optional alerts are appended in parameter order, and a false flag leaves its type
            // out.
            if (newToDo)
                types.Add(NotificationType.AlertNewToDo);
            if (newNote)
                types.Add(NotificationType.AlertNewNote);
            if (lightlyWetDiaper)
                types.Add(NotificationType.AlertLightlyWetDiaper);
            if (wetDiaper)
                types.Add(NotificationType.AlertWetDiaper);
            if (considerChangingDiaper)
                types.Add(NotificationType.AlertConsiderChangingDiaper);
            // One errors flag turns on two alert types: connection errors and strip detachment.
            if (errors)
            {
                types.Add(NotificationType.AlertHardwareConnectionError);
                types.Add(NotificationType.AlertStripDetachedFromTransmitter);
            }
            if (someUrineOverdue)
                types.Add(NotificationType.AlertSomeUrineOverdue);

            // The count ranges from 17 with all flags off to 25 with all on, since errors adds
            // two; with only newNote and errors on, 20 types are returned.
            return types;
        }
    }
}
