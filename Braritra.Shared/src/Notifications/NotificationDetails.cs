/*
 * Holds a notification's target, title and body; all three are set once by the constructor and
 * only read afterwards.
 */
namespace Braritra.Shared.Notifications
{
    public class NotificationDetails
    {
        public NotificationDetails(NotificationTarget target, string title, string body)
        {
            Target = target;
            Title = title;
            Body = body;
        }

        public NotificationTarget Target { get; }

        public string Title { get; }

        public string Body { get; }
    }
}
