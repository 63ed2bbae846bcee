/*
 * Extends the generic picker for countries with a word-prefix search. When the language's country
 * code matches a listed country, a marked copy of it is pinned at the top. Prepare must run before
 * SearchText is set, since the search filters the list Prepare builds.
 */
using System.Collections.Generic;
using System.Linq;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.ViewModels;

namespace Lucy.Core.ViewModels.NewAccount.CountrySelection
{
    public class CountryPickerViewModel : PickerViewModel
    {
        private IList<Country> _countries;
        private string _searchText;
        private Country _defaultCountry;

        public string SearchText
        {
            get => _searchText;
            set
            {
                SetProperty(ref _searchText, value);

                if (string.IsNullOrEmpty(value))
                {
                    Items = _countries;
                    return;
                }

                // Skipping the first entry when a default exists keeps the pinned copy out of
                // results; "uni" matches "United Kingdom" by its first word, "king" by its second,
                // but "ited" matches nothing.
                Items = _countries.Skip(_defaultCountry == null ? 0 : 1).Where(c => c.Title.ToLower().Split(' ').Any(w => w.StartsWith(value.ToLower())));
            }
        }

        public override void Prepare(IEnumerable<SelectionListItem> parameter)
        {
            base.Prepare(parameter);

            _countries = Items.OfType<Country>().ToList();
            var languageBasedCountryCode = LocalizationService.CountryCode;

            if (languageBasedCountryCode != null)
            {
                _defaultCountry = _countries.FirstOrDefault(c => c.CountryCode == languageBasedCountryCode);

                if (_defaultCountry != null)
                {
                    // A copy is inserted, so the original keeps its place in the list and only the
                    // copy is flagged IsDefault.
                    var defaultCountry = new Country(_defaultCountry.CountryCode, _defaultCountry.Title)
                    {
                        IsDefault = true
                    };

                    _countries.Insert(0, defaultCountry);

                    Items = _countries;
                }
            }
        }
    }
}
