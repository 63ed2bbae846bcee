using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace Lucy.Core.Common.Services.LanguagePicker
{
    /// <summary>
    /// Finds the text of a key for the user's country, asking for the language where the country has several.
    /// </summary>
    public interface ILanguagePickerService
    {
        /// <summary>
        /// Returns null when no language is chosen.
        /// </summary>
        Task<PropertyInfo> PickLanguage(IEnumerable<PropertyInfo> languages);

        /// <summary>
        /// The localization object is read by reflection, so keys are property names.
        /// </summary>
        Task<string> GetValueForKey(string key, bool fallbackToDefault, object localization);

        bool KeyHasValueForUserCountry(string key, object localization);

        bool KeyHasEmailValueForUserCountry(string key, object localization);

        bool KeyHasMultipleLanguages(string key, object localization);
    }
}
