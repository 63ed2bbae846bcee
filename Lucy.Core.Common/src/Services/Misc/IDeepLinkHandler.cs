namespace Lucy.Core.Common.Services.Misc
{
    /// <summary>
    /// Opens other apps of the phone: the app store page of Lucy and its notification settings.
    /// </summary>
    public interface IDeepLinkHandler
    {
        /// <summary>
        /// Void, so nothing tells the caller whether the other app opened.
        /// </summary>
        void OpenStore();

        void OpenAppNotificationSettings();
    }
}
