/*
 * Picks country-specific localized strings by reflection. A localization object's properties are
 * matched by the key followed by the user's country in upper case. When several properties match,
 * the user chooses one through LanguagePickerViewModel, with each choice named from the
 * LanguagePicker section by the last four characters of its property name. The country comes from
 * the current user's profile, so without one the checks return false and GetValueForKey can only
 * fall back to the plain key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.ViewModels.LanguagePicker;
using MvvmCross.Navigation;

namespace Lucy.Core.Common.Services.LanguagePicker
{
    public class LanguagePickerService : ILanguagePickerService
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly ILocalizationService _localizationService;
        private readonly ISecurityManager _securityManager;

        public LanguagePickerService(IMvxNavigationService navigationService, ILocalizationService localizationService, ISecurityManager securityManager)
        {
            _navigationService = navigationService;
            _localizationService = localizationService;
            _securityManager = securityManager;
        }

        public async Task<PropertyInfo> PickLanguage(IEnumerable<PropertyInfo> languages)
        {
            // Entries are sorted by their localized names. A single entry is returned without
            // navigating; an empty sequence is not caught here and still opens the picker.
            var list = languages.Select(language => new Language(language, LanguageName(language))).OrderBy(c => c.Title).ToList();
            if (list.Count == 1)
            {
                return languages.FirstOrDefault();
            }

            // A cancelled picker or a result that is not a Language gives null.
            var result = await _navigationService.Navigate<LanguagePickerViewModel, IEnumerable<SelectionListItem>, SelectionListItem>(list) as Language;
            if (result != null)
            {
                return result.PropertyInfo;
            }

            return null;
        }

        private string LanguageName(PropertyInfo propertyInfo)
        {
            if (propertyInfo == null)
            {
                throw new ArgumentNullException(nameof(propertyInfo));
            }

            var localization = _localizationService.Localized.LanguagePicker;

            var properties = localization.GetType().GetProperties();

            // Example: a property named KeyABCD gives the code ABCD, which must match a property
            // name in the LanguagePicker section. Names shorter than four characters make
            // Substring throw.
            var code = propertyInfo.Name.Substring(propertyInfo.Name.Length - 4);

            // No matching property, or a value that is not a string, gives a null name.
            return properties.FirstOrDefault(p => p.Name == code)?.GetValue(localization) as string;
        }

        public async Task<string> GetValueForKey(string key, bool fallbackToDefault, object localization)
        {
            var selectedCountry = _securityManager.User?.Profile?.Country;

            var properties = localization.GetType().GetProperties();

            string value = null;
            if (!string.IsNullOrEmpty(selectedCountry))
            {
                // StartsWith matches a prefix. Example: key Url with country de matches UrlDE and
                // any longer name starting with UrlDE.
                var filteredPropertyInfos = properties.Where(p => p.Name.StartsWith(key + selectedCountry.ToUpper())).ToList();
                // Several matches are treated as language variants. The chosen value is returned
                // as is, so a cancelled picker gives null and the plain key is never tried.
                if (filteredPropertyInfos.Count > 1)
                {
                    var newProp = await PickLanguage(filteredPropertyInfos);
                    return newProp?.GetValue(localization) as string;
                }
                else
                {
                    // No match leaves value null; one match gives its string value.
                    value = filteredPropertyInfos.FirstOrDefault()?.GetValue(localization) as string;
                }
            }

            // The plain key is used only when the caller asks for it and nothing country-specific
            // was found.
            if (value == null && fallbackToDefault)
            {
                value =  properties.FirstOrDefault(p => p.Name == key)?.GetValue(localization) as string;
            }

            return value;
        }

        public bool KeyHasValueForUserCountry(string key, object localization)
        {
            var selectedCountry = _securityManager.User?.Profile?.Country;

            if (string.IsNullOrEmpty(selectedCountry))
            {
                return false;
            }

            var filteredPropertyInfos = localization.GetType().GetProperties().Where(p => p.Name.StartsWith(key + selectedCountry.ToUpper())).ToList();
            if (!filteredPropertyInfos.Any())
            {
                return false;
            }

            // True only when every match holds a non-empty string; one empty variant makes the
            // whole key count as missing.
            return !filteredPropertyInfos.Any(p => string.IsNullOrEmpty(p.GetValue(localization) as string));
        }

        public bool KeyHasEmailValueForUserCountry(string key, object localization)
        {
            var selectedCountry = _securityManager.User?.Profile?.Country;

            if (string.IsNullOrEmpty(selectedCountry))
            {
                return false;
            }

            var filteredPropertyInfos = localization.GetType().GetProperties().Where(p => p.Name.StartsWith(key + selectedCountry.ToUpper())).ToList();

            // True when any match holds a string exactly two characters long; no match, or only
            // other lengths, gives false.
            return filteredPropertyInfos.Any() && filteredPropertyInfos.Any(p => (p.GetValue(localization) as string)?.Length == 2);
        }

        public bool KeyHasMultipleLanguages(string key, object localization)
        {
            var selectedCountry = _securityManager.User?.Profile?.Country;

            if (string.IsNullOrEmpty(selectedCountry))
            {
                return false;
            }

            // More than one match means GetValueForKey would open the picker for this key.
            return localization.GetType().GetProperties().Where(p => p.Name.StartsWith(key + selectedCountry.ToUpper())).ToList().Count > 1;
        }
    }
}
