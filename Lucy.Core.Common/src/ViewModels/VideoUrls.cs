/*
 * Builds the help video addresses: each is BaseUrl, then the file name, then ContainerSas as the
 * query string. The fixed addresses are computed once, when the type is first used.
 */
namespace Lucy.Core.Common.ViewModels
{
    public static class VideoUrls
    {
        public const string BaseUrl = "https://media-storage.example/videos/";
        public const string ContainerSas = "<container-sas-token>";

        /// <summary>
        /// For example, FormatUrl("gateway.mp4") gives BaseUrl + "gateway.mp4?" + ContainerSas.
        /// </summary>
        public static string FormatUrl(string fileName) => $"{BaseUrl}{fileName}?{ContainerSas}";

        /// <summary>
        /// Static readonly fields are built once, so a change to BaseUrl or ContainerSas takes
        /// effect only after a rebuild.
        /// </summary>
        public static readonly string SetupGateway = FormatUrl("gateway.mp4");
        public static readonly string RegisterTransmitter = FormatUrl("register_transmitter.mp4");
        public static readonly string InsertBattery = FormatUrl("insert_battery.mp4");
        public static readonly string AssembleIndicator = FormatUrl("assemble_change_indicator.mp4");
        public static readonly string AttachIndicator = FormatUrl("attach_slip.mp4");
        public static readonly string TestConnectivity = FormatUrl("test_connectivity.mp4");
        public static readonly string CleanIndicator = FormatUrl("remove_and_clean.mp4");
        public static readonly string ReplaceStrip = FormatUrl("replace_strip.mp4");
        public static readonly string UsingIndicator = FormatUrl("using_change_indicator.mp4");
    }
}
