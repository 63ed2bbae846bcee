/*
 * Loads a YAML strings file embedded in T's assembly, picks the best match for the desired locale,
 * and deserializes it into T. Initialize runs the load once. ReadLocalizedData moves from the full
 * locale down to its first segment, then falls back to the default language, and makes the chosen
 * culture current. Localized and FinalCulture stay null until Initialize has run.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Braritra.Shared.Logging;
using YamlDotNet.Serialization;

namespace Braritra.Shared.Localization
{
    public class LocalizationServiceBase<T> : ILocalizationService<T>
        where T : class
    {
        /// <summary>
        /// Only the first segment, "en", names the fallback resource, while FinalCulture is set to
        /// the full en-GB.
        /// </summary>
        public CultureInfo DefaultCulture { get; } = new CultureInfo("en-GB");

        public LocalizationServiceBase(ILogService logService)
        {
            LogService = logService;
        }

        public virtual string DeviceCountryName
        {
            get { return RegionInfo.CurrentRegion.DisplayName; }
        }

        private const string FileName = "Strings.yml";
        private bool _initialized = false;

        public T Localized { get; private set; }

        public void Initialize(string fileBasePath)
        {
            if (_initialized)
                return;

            // The flag is set before reading, so a later call never retries even if this one
            // throws.
            _initialized = true;
            Localized = ReadLocalizedData(fileBasePath);
        }

        protected ILogService LogService { get; }

        public CultureInfo FinalCulture { get; private set; }

        /// <summary>
        /// Overrides must return hyphen-separated names, because the fallback loop splits on '-'.
        /// </summary>
        protected virtual string GetCurrentLocale()
        {
            return CultureInfo.CurrentCulture.Name;
        }

        private T ReadLocalizedData(string fileBasePath)
        {
            var locale = GetCurrentLocale();
            LogService.Info("Desired locale: " + locale);

            Stream stream = null;

            // For example, "de-AT" tries de_AT and then "de", and a one-part name ends the loop.
            // Only the first segment is retried, so "zh-Hant-TW" goes straight to "zh". A null
            // locale skips the loop entirely.
            while (locale != null)
            {
                LogService.Info("Trying to load localization file for language: {0}", locale);
                stream = GetStream(locale, fileBasePath);

                if (stream != null)
                {
                    // This records the locale whose file was found, such as "de" rather than the
                    // requested "de-AT".
                    FinalCulture = new CultureInfo(locale);
                    break;
                }

                var parts = locale.Split('-');

                if (parts.Length <= 1)
                    break;

                locale = parts.FirstOrDefault();
            }

            // The default-language resource must exist. If it is also missing, stream stays null
            // and the StreamReader constructor throws.
            if (stream == null)
            {
                LogService.Info("Loading default localization file: {0}", DefaultCulture.Name);
                var localeParts = DefaultCulture.Name.Split('-');
                var defaultLocale = localeParts.First();
                stream = GetStream(defaultLocale, fileBasePath);
                FinalCulture = DefaultCulture;
            }

            OverrideMonoCulture(FinalCulture);

            LogService.Info("Localization file loaded");

            using (stream)
            using (var reader = new StreamReader(stream))
            {
                // YAML keys with no matching member on T are skipped instead of failing
                // deserialization.
                var deserializer = new DeserializerBuilder()
                    .IgnoreUnmatchedProperties()
                    .Build();

                return deserializer.Deserialize<T>(reader);
            }
        }

        private void OverrideMonoCulture(CultureInfo culture)
        {
            LogService.Info($"Mono CurrentCulture: {CultureInfo.CurrentCulture}. CurrentUICulture: {CultureInfo.CurrentUICulture}");

            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;
            // The default-thread settings make threads created later start with the same culture.
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;

            LogService.Info($"Set Mono CurrentCulture and CurrentUICulture to: {culture}");
        }

        /// <summary>
        /// This is static for each closed generic type, so resources are always looked up in the
        /// assembly that defines T.
        /// </summary>
        private static readonly Assembly Assembly = typeof(T).GetTypeInfo().Assembly;

        private Stream GetStream(string languageName, string fileBasePath)
        {
            // Resource names use underscores: base "App.Res" with "en-US" gives
            // "App.Res.en_US.Strings.yml". GetManifestResourceStream returns null when no such
            // resource exists.
            languageName = languageName.Replace('-', '_');
            var embeddedPath = $"{fileBasePath}.{languageName}.";
            var fullFilePath = $"{embeddedPath}{FileName}";
            LogService.Info("Localization file path: " + fullFilePath);
            LogService.Info($"Assembly: {Assembly}, name: {Assembly.GetName().FullName}");
            return Assembly.GetManifestResourceStream(fullFilePath);
        }
    }
}
