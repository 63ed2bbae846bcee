using System.Collections.Generic;
using Braritra.Shared.Localization;
using Lucy.Core.Common.Models;

namespace Lucy.Core.Common.Services.Localization
{
    public interface ILocalizationService : ILocalizationService<LocalizationData>
    {
        /// <summary>
        /// The country of the device's locale, or null when the locale names none.
        /// </summary>
        string CountryCode { get; }

        IList<Country> GetCountries();

        string GetLocalizedCountryByCode(string countryCode);
    }
}
