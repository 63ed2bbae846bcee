using System.Globalization;

namespace Braritra.Shared.Localization
{
    public interface ILocalizationService<out T>
        where T : class
    {
        T Localized { get; }

        CultureInfo DefaultCulture { get; }

        CultureInfo FinalCulture { get; }

        string DeviceCountryName { get; }

        void Initialize(string fileBasePath);
    }
}
