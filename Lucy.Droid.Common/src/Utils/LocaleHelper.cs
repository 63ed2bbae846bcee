/*
 * Wraps an Android context so its resources use the culture chosen by the localization service,
 * and also sets the Java default locale. When no culture is chosen, the context is returned
 * unchanged.
 */
using System;
using Android.Content;
using Android.Content.Res;

namespace Lucy.Droid.Common.Utils
{
    public static class LocaleHelper
    {
        public static Context UpdateLocale(Context context)
        {
            var localizationService = MvvmCross.Mvx.IoCProvider.Resolve<Core.Common.Services.Localization.ILocalizationService>();
            if (localizationService.FinalCulture == null)
            {
                return context;
            }
            
            Java.Util.Locale locale;
            try
            {
                // Builds language plus region from the culture's LCID; if RegionInfo throws, as it
                // does for a neutral culture, the locale falls back to the language only.
                var regionInfo = new System.Globalization.RegionInfo(localizationService.FinalCulture.LCID);
                locale = new Java.Util.Locale(localizationService.FinalCulture.TwoLetterISOLanguageName, regionInfo.TwoLetterISORegionName);
            }
            catch (Exception)
            {
                locale = new Java.Util.Locale(localizationService.FinalCulture.TwoLetterISOLanguageName);
            }
            
            return UpdateLocale(context, locale);
        }

        private static Context UpdateLocale(Context context, Java.Util.Locale locale)
        {
            Java.Util.Locale.Default = locale;

            Configuration config = context.Resources.Configuration;
            config.SetLocale(locale);
            config.SetLayoutDirection(locale);
            // Callers must use the returned context; the layout direction also follows the locale,
            // for example right-to-left for Arabic.
            return context.CreateConfigurationContext(config);
        }
    }
}
