/*
 * Picker for choosing a language; the selection and closing come from PickerViewModel, and only
 * the localized labels are added here.
 */
using System.Collections.Generic;
using Lucy.Core.Common.Models;
using static Lucy.Core.Common.Services.Localization.Localization;

namespace Lucy.Core.Common.ViewModels.LanguagePicker
{
    public class LanguagePickerViewModel : PickerViewModel
    {
        public Services.Localization.Localization.LanguagePicker Localization { get; }

        public LanguagePickerViewModel()
        {
            Localization = LocalizationService.Localized.LanguagePicker;
        }

        public override void Prepare(IEnumerable<SelectionListItem> parameter)
        {
            // Base Prepare stores the options as Items.
            base.Prepare(parameter);
            _ = LocalizationService.CountryCode;
        }
    }
}
