/*
 * Opens the localized learn more page in the external browser. The URL is looked up under the
 * Content key through the language picker service, and the localized LearnMore string is passed
 * with the lookup.
 */
using System.Threading.Tasks;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.LanguagePicker;
using Lucy.Core.Common.Utilities;
using Xamarin.Essentials;

namespace Lucy.Core.Common.Services.Misc
{
    public class LearnMoreService : ILearnMoreService
    {
        private const string ContentKey = "Content";
        private readonly ILocalizationService _localizationService;
        private readonly ILanguagePickerService _languagePickerService;

        public LearnMoreService(ILocalizationService localizationService, ILanguagePickerService languagePickerService)
        {
            _localizationService = localizationService;
            _languagePickerService = languagePickerService;
        }

        public async Task ShowLearnMore()
        {
            // If Localized is null, the third argument passed to GetValueForKey is null.
            var learnMoreUrl = await _languagePickerService.GetValueForKey(ContentKey, true, _localizationService.Localized?.LearnMore);
            await BrowserHelper.TryOpenBrowser(learnMoreUrl, null, BrowserLaunchMode.External);
        }
    }
}
