/*
 * Distinguishes alert, background-update and in-app-update notifications.
 */
namespace Braritra.Shared.Notifications
{
    public enum NotificationTarget
    {
        Alert,

        BackgroundUpdate,

        InAppUpdate
    }
}
