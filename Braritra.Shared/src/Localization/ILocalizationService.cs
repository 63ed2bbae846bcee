/*
 * Contract for loading localized strings once and exposing the typed result together with the
 * culture that was chosen.
 */
using System.Globalization;

//Shared interface for LocalizationService

namespace Braritra.Shared.Localization
{
    public interface ILocalizationService<T>
        where T : class
    {
        void Initialize(string fileBasePath);

        CultureInfo DefaultCulture { get; }

        CultureInfo FinalCulture { get; }

        string DeviceCountryName { get; }

        T Localized { get; }
    }
}
