/*
 * Builds the care advice items shown to the user from localized strings. It finds each title,
 * description and URL by property name, using reflection on the CareAdvice localization object.
 * The list is built on the first GetItems or GetItemsCount call and cached in _items until
 * Invalidate clears it. An advice type is left out when the user's country has no URL value for
 * it, unless the type has a default URL key.
 */
using Braritra.Shared.Localization;
using Lucy.Core.Common.Security;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.LanguagePicker;
using Lucy.Core.Common.Services.Localization;
using static Lucy.Core.Common.Services.Localization.Localization;
using Lucy.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Lucy.Core.Services.Misc
{
    public class CareAdviceService : ICareAdviceService
    {
        private const string TitleKey = "Title";
        private const string DescriptionKey = "Description";
        private const string UrlKey = "Url";
        private readonly ISecurityManager _securityManager;
        private readonly ILanguagePickerService _languagePickerService;
        /// <summary>
        /// Only this CareAdvice instance is captured. Each rebuild reads its current property
        /// values through reflection.
        /// </summary>
        private readonly CareAdvice _localization;
        private IList<CareAdviceItem> _items;

        public CareAdviceService(
                ISecurityManager securityManager,
                ILocalizationService localizationService,
                ILanguagePickerService languagePickerService) : base()
        {
            _securityManager = securityManager;
            _languagePickerService = languagePickerService;
            _localization = localizationService.Localized.CareAdvice;
        }

        public void Invalidate()
        {
            _items = null;
        }

        public IList<CareAdviceItem> GetItems()
        {
            if (_items == null)
            {
                // ToList runs the lazy iterator once, so reflection happens only when the cache is
                // filled, not on every read.
                _items = PrepareItems().ToList();
            }

            return _items;
        }

        public int GetItemsCount()
        {
            if (_items == null)
            {
                _items = PrepareItems().ToList();
            }

            return _items.Count;
        }

        private IEnumerable<CareAdviceItem> PrepareItems()
        {
            PropertyInfo[] properties = _localization.GetType().GetProperties();
            // With no user or profile the country is empty, so the URL lookup key gets no country
            // suffix.
            string selectedCountry = _securityManager.User?.Profile?.Country ?? string.Empty;
            foreach (CareAdviceItemType careAdvice in Enum.GetValues(typeof(CareAdviceItemType)))
            {
                // Only CaregiverAdvice, Hygiene and Sustainability get a fallback key such as
                // "HygieneUrl". Other types get null and are skipped below unless the user's
                // country has a value.
                string defaultUrlKey = careAdvice switch
                {
                    CareAdviceItemType.CaregiverAdvice => careAdvice + UrlKey,
                    CareAdviceItemType.Hygiene => careAdvice + UrlKey,
                    CareAdviceItemType.Sustainability => careAdvice + UrlKey,
                    _ => null
                };

                string urlKey = careAdvice + UrlKey;

                // An item is dropped only when the country has no value and there is also no
                // default key to fall back on.
                if (!_languagePickerService.KeyHasValueForUserCountry(urlKey, _localization) && string.IsNullOrEmpty(defaultUrlKey))
                    continue;

                string title = GetValueForKey(careAdvice + TitleKey, properties);
                string description = GetValueForKey(careAdvice + DescriptionKey, properties);
                // For Hygiene with country "fr", this looks up "HygieneUrlFR" first and then falls
                // back to "HygieneUrl".
                string url = GetValueForKey(urlKey + selectedCountry.ToUpper(), properties, defaultUrlKey);

                yield return new CareAdviceItem(careAdvice, title, description, url);
            }
        }

        private string GetValueForKey(string key, PropertyInfo[] properties, string fallbackKey = null)
        {
            // A missing property or a non-string value gives null. A null fallback key matches no
            // property, so the result then stays null.
            string value = properties.FirstOrDefault(p => p.Name == key)?.GetValue(_localization) as string;

            //If value is null try with the fallback key
            value ??= properties.FirstOrDefault(p => p.Name == fallbackKey)?.GetValue(_localization) as string;

            return value;
        }
    }
}
