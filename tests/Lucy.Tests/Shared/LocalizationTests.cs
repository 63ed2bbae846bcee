/*
 * Checks how a localization service built on LocalizationServiceBase resolves a forced locale:
 * first the exact locale, then its language, then the default. A subclass overrides
 * GetCurrentLocale to fix the locale, loads texts from the test resources, and asserts both a text
 * and the culture that was chosen.
 */
using System.Globalization;
using Braritra.Shared.Localization;
using Braritra.Shared.Logging;
using Xunit;

namespace Lucy.Tests.Shared
{
    /// <summary>
    /// How LocalizationServiceBase picks the texts for the device's locale.
    /// </summary>
    public class LocalizationTests
    {
        [Theory]
        [InlineData("nl", "Hallo", "nl")]
        [InlineData("nl-BE", "Hallo", "nl")]
        [InlineData("fr-FR", "Hello", "en-GB")]
        public void LocaleFallsBackToItsLanguageThenToTheDefault(string locale, string greeting, string finalCulture)
        {
            // The current cultures are saved and restored in finally, so whatever Initialize does
            // to them cannot leak into other tests.
            var culture = CultureInfo.CurrentCulture;
            var uiCulture = CultureInfo.CurrentUICulture;
            try
            {
                var service = new FixedLocaleService(locale);

                service.Initialize("Lucy.Tests.Texts");

                Assert.Equal(greeting, service.Localized.Greeting);
                Assert.Equal(finalCulture, service.FinalCulture.Name);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                CultureInfo.CurrentUICulture = uiCulture;
            }
        }

        /// <summary>
        /// Has the shape of the resources the service fills, and Greeting is the only text these
        /// tests read.
        /// </summary>
        public class Texts
        {
            public string Greeting { get; set; }
        }

        private class FixedLocaleService : LocalizationServiceBase<Texts>
        {
            private readonly string _locale;

            public FixedLocaleService(string locale)
                : base(new LogService())
            {
                _locale = locale;
            }

            /// <summary>
            /// Replaces the device lookup with the fixed locale passed to the constructor.
            /// </summary>
            protected override string GetCurrentLocale()
            {
                return _locale;
            }
        }
    }
}
