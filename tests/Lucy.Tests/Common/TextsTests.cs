/*
 * Loads the embedded English texts and walks every section by reflection, failing with the dotted
 * path of each key whose value is null or empty, e.g. LocalizationData.SignIn.SignInFailedError.
 */
using System.Collections.Generic;
using System.Linq;
using Braritra.Shared.Logging;
using Lucy.Core.Common.Services.Localization;
using Xunit;

namespace Lucy.Tests.Common
{
    public class TextsTests
    {
        [Fact]
        public void EmbeddedEnglishTextsFillEveryKey()
        {
            var service = new Lucy.Host.HostLocalizationService(new LogService());

            service.Initialize(Localization.LocalizationPath);

            Assert.Empty(EmptyKeys(service.Localized, nameof(LocalizationData)));
        }

        private static IEnumerable<string> EmptyKeys(object section, string path)
        {
            foreach (var property in section.GetType().GetProperties())
            {
                var value = property.GetValue(section);
                var key = $"{path}.{property.Name}";

                // A string ends the walk; any other non-null value is taken as a section and
                // walked with its key as the new path.
                if (value == null || value as string == string.Empty)
                    yield return key;
                else if (!(value is string))
                    foreach (var empty in EmptyKeys(value, key))
                        yield return empty;
            }
        }
    }
}
