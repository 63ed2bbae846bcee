/*
 * Decides how each notification type is shown and turns type names back into NotificationType
 * values. GetNotificationDetails gives every known type a target. Background and in-app updates
 * carry no text, while alerts take a title and body from the localized notification strings, some
 * with one named template variable injected. NotificationTypeFromString maps empty or unrecognized
 * names to Unknown instead of throwing. Subclasses supply the per-type template headers.
 */
using System;
using System.Collections.Generic;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Localization;

namespace Lucy.Core.Common.Services.Notifications
{
    public abstract class NotificationTypeResolverBase : INotificationTypeResolver
    {
        /// <summary>
        /// Read once at construction; if localizationService.Localized is null the constructor
        /// throws a NullReferenceException.
        /// </summary>
        private readonly Localization.Localization.Notifications _localization;

        /// <summary>
        /// Variable names passed to InjectTemplateVariable. Each alert that uses one injects
        /// exactly one, into either its title or its body.
        /// </summary>
        private const string AuthorVar = "author";
        private const string NoteTextVar = "noteText";
        private const string ToDoTitleVar = "todoTitle";
        private const string RemovedUserNameVar = "removedUserName";
        private const string OldOwnerUserNameVar = "oldOwnerUserName";
        private const string NewOwnerUserNameVar = "newOwnerUserName";
        private const string NewMemberUserNameVar = "newMemberUserName";
        private const string LeftMemberUserNameVar = "leftMemberUserName";
        private const string InvitingUserNameVar = "invitingUserName";

        protected NotificationTypeResolverBase(ILocalizationService localizationService)
        {
            _localization = localizationService.Localized.Notifications;
        }

        /// <summary>
        /// Left to subclasses; nothing in this base class calls it.
        /// </summary>
        public abstract Dictionary<string, string> GetTemplateHeaders(NotificationType notificationType);

        public Braritra.Shared.Notifications.NotificationDetails GetNotificationDetails(NotificationType notificationType,
            string payload = null, bool appInForeground = false)
        {
            // Alert is the default, and only the two silent groups below overwrite it, so every
            // case that sets text is shown as an alert.
            var target = Braritra.Shared.Notifications.NotificationTarget.Alert;
            string title;
            string body;

            // Each case assigns both title and body, and definite assignment requires that before
            // the constructor call at the end.
            switch (notificationType)
            {
                // These seven types get no text at all; listing a type here stops it from
                // producing a visible title or body.
                case NotificationType.WetnessScoreChanged:
                case NotificationType.HardwareConnectionChanged:
                case NotificationType.DiaperChangeCrud:
                case NotificationType.NoteCrud:
                case NotificationType.ToDoCrud:
                case NotificationType.NewCareTeamAssociated:
                case NotificationType.CareTeamUpdate:
                    target = Braritra.Shared.Notifications.NotificationTarget.BackgroundUpdate;
                    title = null;
                    body = null;
                    break;
                // Differs from the group above only in target; title and body are likewise null.
                case NotificationType.HardwareConnectionGood:
                case NotificationType.DiaperChanged:
                    target = Braritra.Shared.Notifications.NotificationTarget.InAppUpdate;
                    title = null;
                    body = null;
                    break;
                case NotificationType.AlertNewToDo:
                    // The title injects the author variable and the body the to-do title; the note
                    // alert below pairs author with the note text in the same way.
                    title = Braritra.Shared.Notifications.NotificationTemplateHelper.InjectTemplateVariable(_localization.NewToDoTitle, AuthorVar);
                    body = Braritra.Shared.Notifications.NotificationTemplateHelper.InjectTemplateVariable(_localization.NewToDoBody, ToDoTitleVar);
                    break;
                case NotificationType.AlertNewNote:
                    title = Braritra.Shared.Notifications.NotificationTemplateHelper.InjectTemplateVariable(_localization.NewNoteTitle, AuthorVar);
                    body = Braritra.Shared.Notifications.NotificationTemplateHelper.InjectTemplateVariable(_localization.NewNoteBody, NoteTextVar);
                    break;
                // Fixed alerts like this one use the localized strings directly with no variable.
                case NotificationType.AlertLightlyWetDiaper:
                    title = _localization.LightlyWetDiaperTitle;
                    body = _localization.LightlyWetDiaperBody;
                    break;
                case NotificationType.AlertWetDiaper:
                    title = _localization.WetDiaperTitle;
                    body = _localization.WetDiaperBody;
                    break;
                case NotificationType.AlertConsiderChangingDiaper:
                    title = _localization.ConsiderChangingDiaperTitle;
                    body = _localization.ConsiderChangingDiaperBody;
                    break;
                case NotificationType.AlertHardwareConnectionError:
                    title = _localization.HardwareConnectionErrorTitle;
                    body = _localization.HardwareConnectionErrorBody;
                    break;
                case NotificationType.AlertStripDetachedFromTransmitter:
                    title = _localization.StripDetachedFromTransmitterTitle;
                    body = _localization.StripDetachedFromTransmitterBody;
                    break;
                case NotificationType.AlertSomeUrineOverdue:
                    title = _localization.SomeUrineOverdueTitle;
                    body = _localization.SomeUrineOverdueBody;
                    break;
                case NotificationType.AlertCareTeamYouWereRemoved:
                    title = _localization.CareTeamYouWereRemovedTitle;
                    body = _localization.CareTeamYouWereRemovedBody;
                    break;
                case NotificationType.AlertCareTeamMemberRemoved:
                    title = _localization.CareTeamMemberRemovedTitle;
                    // Care team alerts that name someone inject the name into the body only, and
                    // their titles stay fixed.
                    body = Braritra.Shared.Notifications.NotificationTemplateHelper.InjectTemplateVariable(_localization.CareTeamMemberRemovedBody, RemovedUserNameVar);
                    break;
                case NotificationType.AlertCareTeamDismissed:
                    title = _localization.CareTeamDismissedTitle;
                    body = _localization.CareTeamDismissedBody;
                    break;
                case NotificationType.AlertCareTeamYouAreOwner:
                    title = _localization.CareTeamYouAreOwnerTitle;
                    body = Braritra.Shared.Notifications.NotificationTemplateHelper.InjectTemplateVariable(_localization.CareTeamYouAreOwnerBody, OldOwnerUserNameVar);
                    break;
                case NotificationType.AlertCareTeamOwnerChanged:
                    title = _localization.CareTeamOwnerChangedTitle;
                    body = Braritra.Shared.Notifications.NotificationTemplateHelper.InjectTemplateVariable(_localization.CareTeamOwnerChangedBody, NewOwnerUserNameVar);
                    break;
                case NotificationType.AlertCareTeamMemberJoined:
                    title = _localization.CareTeamMemberJoinedTitle;
                    body = Braritra.Shared.Notifications.NotificationTemplateHelper.InjectTemplateVariable(_localization.CareTeamMemberJoinedBody, NewMemberUserNameVar);
                    break;
                case NotificationType.AlertCareTeamMemberLeft:
                    title = _localization.CareTeamMemberLeftTitle;
                    body = Braritra.Shared.Notifications.NotificationTemplateHelper.InjectTemplateVariable(_localization.CareTeamMemberLeftBody, LeftMemberUserNameVar);
                    break;
                case NotificationType.AlertCareTeamInviteSent:
                    title = _localization.CareTeamInviteSentTitle;
                    body = Braritra.Shared.Notifications.NotificationTemplateHelper.InjectTemplateVariable(_localization.CareTeamInviteSentBody, InvitingUserNameVar);
                    break;
                default:
                    // Any unlisted type, Unknown included, throws, so a value from
                    // NotificationTypeFromString can reach this exception.
                    throw new ArgumentOutOfRangeException(nameof(notificationType));
            }

            return new Braritra.Shared.Notifications.NotificationDetails(target, title, body);
        }

        public NotificationType NotificationTypeFromString(string type)
        {
            // Null or empty input returns Unknown without calling the helper.
            if (string.IsNullOrEmpty(type))
                return NotificationType.Unknown;

            try
            {
                // The string is matched through the enum-member helper with Unknown passed as its
                // default. Any exception is caught and also yields Unknown, so this method never
                // throws.
                return Braritra.Shared.Utilities.EnumHelper.GetEnumFromEnumMemberValue<NotificationType>(type, NotificationType.Unknown);
            }
            catch
            {
                return NotificationType.Unknown;
            }
        }
    }
}
