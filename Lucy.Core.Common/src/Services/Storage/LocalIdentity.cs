namespace Lucy.Core.Common.Services.Storage
{
    /// <summary>
    /// The stored sign-in of the user.
    /// </summary>
    public class LocalIdentity
    {
        /// <summary>
        /// LocalSettings keeps UserName in preferences and the three tokens in secure storage.
        /// </summary>
        public string UserName { get; set; }

        public string IdToken { get; set; }

        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }
    }
}
