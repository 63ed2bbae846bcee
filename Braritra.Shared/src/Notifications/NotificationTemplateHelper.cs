namespace Braritra.Shared.Notifications
{
    public static class NotificationTemplateHelper
    {
        /// <summary>
        /// Replaces "{0}" in a localized text with the template variable that the push service fills in.
        /// </summary>
        public static string InjectTemplateVariable(string template, string variableName)
        {
            // Every "{0}" is replaced, e.g. "Hi {0}" with "name" gives "Hi $(name)". A null
            // template stays null.
            return template?.Replace("{0}", $"$({variableName})");
        }
    }
}
