// Stand-in for Xamarin.Essentials (not served by NuGet here): the app's and the device's description, as fixed text.
namespace Xamarin.Essentials
{
    /// <summary>
    /// Fixed text, unlike Xamarin.Essentials, which reads these values from the installed app's
    /// package.
    /// </summary>
    public static class AppInfo
    {
        public static string Name => "Lucy";

        public static string VersionString => "1.0.0";

        public static string BuildString => "1";

        public static string PackageName => "com.lucy.app";
    }

    /// <summary>The console host plays an Android phone.</summary>
    public static class DeviceInfo
    {
        /// <summary>
        /// These device values are fixed, unlike Xamarin.Essentials, which reads them from the
        /// running device.
        /// </summary>
        public static string Manufacturer => "Lucy";

        public static string Model => "Console Host";

        public static string VersionString => "10";

        public static DevicePlatform Platform => new DevicePlatform("Android");

        public static DeviceType DeviceType => DeviceType.Virtual;

        public static DeviceIdiom Idiom => new DeviceIdiom("Phone");
    }

    public readonly struct DevicePlatform
    {
        private readonly string _name;

        internal DevicePlatform(string name)
        {
            _name = name;
        }

        public override string ToString()
        {
            return _name ?? string.Empty;
        }
    }

    public readonly struct DeviceIdiom
    {
        private readonly string _name;

        internal DeviceIdiom(string name)
        {
            _name = name;
        }

        public override string ToString()
        {
            return _name ?? string.Empty;
        }
    }

    public enum DeviceType
    {
        Unknown = 0,
        Physical = 1,
        Virtual = 2,
    }
}
