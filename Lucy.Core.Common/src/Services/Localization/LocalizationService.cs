/*
 * Adds country handling to the shared localization base: the device locale is read once at
 * construction, its region part decides CountryCode, and GetCountries lists a fixed set of codes
 * with their English names, sorted by name.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Braritra.Shared.Localization;
using Braritra.Shared.Logging;
using Lucy.Core.Common.Models;

namespace Lucy.Core.Common.Services.Localization
{
    /// <summary>
    /// The Lucy texts for the device's locale, and the countries where Lucy is offered.
    /// Each platform derives its own, which knows the device's locale.
    /// </summary>
    public abstract class LocalizationService : LocalizationServiceBase<LocalizationData>, ILocalizationService
    {
        /// <summary>
        /// Supported regions; CountryCode returns null for any region outside this list.
        /// </summary>
        private static readonly string[] CountryCodes =
        {
            "AT", "BE", "CA", "CH", "CZ", "DE", "DK", "ES", "FR", "GB", "IT", "NL", "NO", "PL", "PT", "SE", "SK", "US"
        };

        private readonly string _deviceLocale;

        protected LocalizationService(ILogService logService)
            : base(logService)
        {
            _deviceLocale = GetCurrentLocale();
        }

        public string CountryCode
        {
            get
            {
                // Takes the last dash-separated part after the first: "en-US" gives "US",
                // "zh-Hans-CN" gives "CN", and "en" gives null.
                var region = _deviceLocale?.Split('-').Skip(1).LastOrDefault()?.ToUpperInvariant();
                return CountryCodes.Contains(region) ? region : null;
            }
        }

        public IList<Country> GetCountries()
        {
            // Sorted by English name, so DK (Denmark) comes before DE (Germany).
            return CountryCodes
                .Select(code => new Country(code, GetLocalizedCountryByCode(code)))
                .OrderBy(country => country.Title)
                .ToList();
        }

        public string GetLocalizedCountryByCode(string countryCode)
        {
            // Null or empty gives null; "GB" gives "United Kingdom", and RegionInfo throws
            // ArgumentException for an unknown code.
            return string.IsNullOrEmpty(countryCode) ? null : new RegionInfo(countryCode).EnglishName;
        }
    }
}
