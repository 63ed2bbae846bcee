/*
 * Shows and removes Android local notifications by integer id; each call takes an Android Context,
 * and showing reports success as a bool.
 */
using Android.Content;

namespace Braritra.Shared.Notifications
{
    public interface IAndroidLocalNotificationService
    {
        void RemoveNotification(Context context, int notificationId);

        bool ShowNotification(Context context, string title, string content, int notificationId = -1, int whenInMillisec = 0);

        string GetNotificationChannel();
    }
}
