/*
 * Reads the desired locale from the Android app configuration rather than from the .NET current
 * culture.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Braritra.Shared.Logging;

namespace Braritra.Shared.Localization
{
    public class AndroidLocalizationService<T> : LocalizationServiceBase<T> where T : class
    {
        public AndroidLocalizationService(ILogService logService) : base(logService)
        {
        }

        protected override string GetCurrentLocale()
        {
            // Takes the first configured locale and turns "en_US" into "en-US". A null anywhere in
            // the chain yields null, and the base class then loads its default file.
            return Application.Context.Resources?.Configuration?.Locales.Get(0)?.ToString()?.Replace("_", "-");
        }
    }
}
