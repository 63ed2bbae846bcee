/*
 * Lets the user narrow a list of pharmacies by country, then state, then city, and closes with the
 * chosen filters and the matching pharmacies. Prepare receives the data and any earlier filters
 * and replays them through the property setters. Initialize then picks a default country from the
 * device when none is set. Each setter clears the levels below it and raises change notifications
 * for the dependent visibility flags, can-select flags and commands. ShowPicker builds a choice
 * list from the data narrowed by the levels above, and Filter recomputes the matching list and the
 * button count after every change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Braritra.Shared.Localization;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.ViewModels;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Models;
using MvvmCross.Commands;

namespace Lucy.Core.ViewModels.Help.PharmacyLocator
{
    public class PharmacyFilterViewModel
        : BaseViewModel<(IList<PharmacyModel> Data, IList<PharmacyFilter> Filters), (IList<PharmacyFilter> Filters, IList<PharmacyModel> Models)>
    {
        private IList<PharmacyModel> _pharmaciesData;
        private IList<PharmacyFilter> _currentFilters;
        private IList<PharmacyModel> _filteredPharmacies;

        private string _buttonText;

        private PharmacySelectionItem _country;
        private PharmacySelectionItem _state;
        private PharmacySelectionItem _city;

        public PharmacyFilterViewModel()
        {
            Localization = LocalizationService.Localized.PharmacyLocatorFilters;

            // Show results stays disabled until a country, or the All option, is chosen.
            ShowResultsCommand = new MvxAsyncCommand(OnShowResultsAsync, () => Country != null);
            ClearCommand = new MvxCommand(OnClear);

            PickCountryCommand = new MvxAsyncCommand(() => ShowPicker(PickerMode.Country), () => CanSelectCountry);
            PickStateCommand = new MvxAsyncCommand(() => ShowPicker(PickerMode.State), () => CanSelectState);
            PickCityCommand = new MvxAsyncCommand(() => ShowPicker(PickerMode.City), () => CanSelectCity);
            BackCommand = new MvxAsyncCommand(OnBackAsync);
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            
            //If no country is selected set the default country
            if (Country == null)
            {
                SetDefaultCountry();
            }
        }
        
        private void SetDefaultCountry()
        {
            var deviceCountry = LocalizationService.DeviceCountryName;
            // Matches the device country name case-insensitively, but keeps the data's own string,
            // because Filter and the pickers later compare titles with exact equality. For
            // example, a device value "france" with data "France" gives the title "France". With
            // no match, Country stays null.
            var country = _pharmaciesData.FirstOrDefault(p => p.Address.Country.Equals(deviceCountry, StringComparison.CurrentCultureIgnoreCase))?.Address.Country;
            if (country != null)
            {
                //Default country filter, spelled as in the pharmacies' data
                Country = new PharmacySelectionItem(country, true);
            }

            // Runs even when no country matched, so the result list and button text reflect the
            // whole data set.
            Filter();
        }

        public string ButtonText
        {
            get => _buttonText;
            set => SetProperty(ref _buttonText, value);
        }

        /// <summary>
        /// Country picking is possible only after Prepare has supplied data. OnClear re-raises this
        /// flag.
        /// </summary>
        public bool CanSelectCountry => _pharmaciesData != null;

        public PharmacySelectionItem Country
        {
            get => _country;
            set
            {
                // SetProperty returns false when the new value equals the current one, so setting
                // the same country again keeps the state and city.
                if (!SetProperty(ref _country, value))
                {
                    return;
                }

                // A new country makes any earlier state or city meaningless, so both are cleared
                // before the dependent flags are refreshed.
                State = null;
                City = null;

                ShowResultsCommand.RaiseCanExecuteChanged();

                RaisePropertyChanged(nameof(IsCitySelectionVisible));
                RaisePropertyChanged(nameof(CanSelectCity));
                PickCityCommand.RaiseCanExecuteChanged();

                RaisePropertyChanged(nameof(IsStateSelectionVisible));
                RaisePropertyChanged(nameof(CanSelectState));
                PickStateCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Shows the state picker only if at least one pharmacy in the chosen country has a
        /// non-empty state.
        /// </summary>
        public bool IsStateSelectionVisible =>
            Country != null && _pharmaciesData.Any(item => item.Address.Country == Country.Title 
                && !string.IsNullOrEmpty(item.Address.State));

        public bool CanSelectState => Country != null;

        public PharmacySelectionItem State
        {
            get => _state;
            set
            {
                if(!SetProperty(ref _state, value))
                {
                    return;
                }

                City = null;

                RaisePropertyChanged(nameof(CanSelectCity));
                PickCityCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsCitySelectionVisible => Country != null;

        /// <summary>
        /// When the chosen country has states, a state must be picked before cities. Otherwise a
        /// country alone is enough.
        /// </summary>
        public bool CanSelectCity
        {
            get
            {
                if (IsStateSelectionVisible)
                {
                    return State != null;
                }

                return Country != null;
            }
        }

        public PharmacySelectionItem City
        {
            get => _city;
            set => SetProperty(ref _city, value);
        }


        public Common.Services.Localization.Localization.PharmacyLocatorFilters Localization { get; }

        public MvxAsyncCommand PickCountryCommand { get; }
        public MvxAsyncCommand PickStateCommand { get; }
        public MvxAsyncCommand PickCityCommand { get; }

        public MvxCommand ClearCommand { get; }
        public MvxAsyncCommand ShowResultsCommand { get; }
        public MvxAsyncCommand BackCommand { get; }

        /// <summary>
        /// Builds the choice list for one level, puts an All entry on top, awaits the picker's
        /// result, and applies it.
        /// </summary>
        private async Task ShowPicker(PickerMode mode)
        {
            List<PharmacySelectionItem> selectionList = null;
            switch (mode)
            {
                case PickerMode.Country:
                    // Lists each distinct country in the data once, and marks the entry whose name
                    // equals the current country title.
                    selectionList =
                        _pharmaciesData
                            ?.Select(model => model.Address.Country)
                            .Distinct()
                            .Select(country => new PharmacySelectionItem(country, country == Country?.Title))
                            .ToList();
                    break;
                case PickerMode.State:
                    // Relies on Country being set, which PickStateCommand's can-execute condition
                    // requires. The All country option lists states from every country.
                    selectionList =
                        _pharmaciesData?
                            .Where(item => Country.IsAllOption || item.Address.Country == Country.Title)
                            .Select(model => model.Address.State)
                            .Distinct()
                            .Select(state => new PharmacySelectionItem(state, state == State?.Title))
                            .ToList();
                    break;
                case PickerMode.City:
                    // Narrows by country, and also by state only when a specific state is chosen.
                    // A null or All state adds no state restriction, so Country "Germany" with no
                    // state lists every German city.
                    selectionList =
                        _pharmaciesData?
                            .Where(item => 
                                    (Country.IsAllOption 
                                        || item.Address.Country == Country.Title) 
                                    && (State == null 
                                        || State.IsAllOption 
                                        || item.Address.State == State.Title))
                            .Select(model => model.Address.City)
                            .Distinct()
                            .Select(city => new PharmacySelectionItem(city, city == City?.Title))
                            .ToList();
                    break;
                default:
                    throw new InvalidOperationException();
            }

            if (selectionList != null)
            {
                // The All entry always sits at index 0. It is marked selected when the current
                // value at this level is already the All option.
                selectionList.Insert(0,
                    new PharmacySelectionItem(Localization.All, mode switch
                        {
                            PickerMode.City => City?.IsAllOption ?? false,
                            PickerMode.State => State?.IsAllOption ?? false,
                            PickerMode.Country => Country?.IsAllOption ?? false,
                            _ => throw new InvalidOperationException()
                        },
                        true));
            }

            var selected =
                await NavigationService.Navigate<PickerViewModel, IEnumerable<Common.Models.SelectionListItem>,
                    Common.Models.SelectionListItem>(selectionList);

            // A null result means the picker closed without a choice, so the selection and the
            // filtered list are left as they were.
            if (selected != null)
            {
                switch (mode)
                {
                    case PickerMode.Country:
                        Country = selected as PharmacySelectionItem;
                        break;
                    case PickerMode.State:
                        State = selected as PharmacySelectionItem;
                        break;
                    case PickerMode.City:
                        City = selected as PharmacySelectionItem;
                        break;
                }

                Filter();
            }
        }

        /// <summary>
        /// Hands back the given filters together with the list last computed by Filter.
        /// </summary>
        private Task ReturnResult(IList<PharmacyFilter> filters)
        {
            return NavigationService.Close(this, (filters, _filteredPharmacies));
        }

        public override void Prepare((IList<PharmacyModel> Data, IList<PharmacyFilter> Filters) parameter)
        {
            _pharmaciesData = parameter.Data;
            _currentFilters = parameter.Filters;

            UpdateFilters();
        }

        /// <summary>
        /// Replays the saved filters through the setters in list order. Setting Country clears
        /// State and City, so a country entry must come before its state and city entries to keep
        /// them. OnShowResultsAsync writes them in that order.
        /// </summary>
        private void UpdateFilters()
        {
            if (_currentFilters != null)
            {
                foreach (var currentFilter in _currentFilters)
                {
                    switch (currentFilter.Key)
                    {
                        case PharmacyFilterKeys.Country:
                            Country = currentFilter.Value;
                            break;
                        case PharmacyFilterKeys.State:
                            State = currentFilter.Value;
                            break;
                        case PharmacyFilterKeys.City:
                            City = currentFilter.Value;
                            break;
                    }
                }
            }

            Filter();
        }

        /// <summary>
        /// Each level that is set and is not the All option adds an exact-match Where. ToList
        /// evaluates the query right away, because the lambdas read the live Country, State and
        /// City properties. For example, Country "Spain", State All and City "Madrid" keeps the
        /// Spanish pharmacies in Madrid from any state.
        /// </summary>
        private void Filter()
        {
            IEnumerable<PharmacyModel> filtered = _pharmaciesData;

            if(Country != null && !Country.IsAllOption)
            {
                filtered = filtered.Where(p => p.Address.Country == Country.Title);
            }

            if(State != null && !State.IsAllOption)
            {
                filtered = filtered.Where(p => p.Address.State == State.Title);
            }

            if(City != null && !City.IsAllOption)
            {
                filtered = filtered.Where(p => p.Address.City == City.Title);
            }

            _filteredPharmacies = filtered.ToList();
            SetButtonText();
        }

        private void SetButtonText()
        {
            // Appends the match count, such as " (12)", only once a country is chosen. Otherwise
            // it shows the plain label.
            ButtonText = Localization.PrimaryButton + (Country != null ? $" ({_filteredPharmacies.Count})" : "");
        }

        /// <summary>
        /// Discards edits made on this screen: it resets the selections and replays the filters
        /// that came in, so the caller gets back its original filters and the list they match.
        /// After Clear, those filters are null.
        /// </summary>
        private Task OnBackAsync()
        {
            Country = null;
            State = null;
            City = null;
            UpdateFilters();
            return ReturnResult(_currentFilters);
        }

        private Task OnShowResultsAsync()
        {
            // Emits the filters in country, state, city order, which UpdateFilters needs to
            // restore them intact.
            var filters = new List<PharmacyFilter>();
            if (Country != null)
            {
                filters.Add(new PharmacyFilter(PharmacyFilterKeys.Country, Country));
            }

            if (State != null)
            {
                filters.Add(new PharmacyFilter(PharmacyFilterKeys.State, State));
            }

            if (City != null)
            {
                filters.Add(new PharmacyFilter(PharmacyFilterKeys.City, City));
            }

            return ReturnResult(filters);
        }

        /// <summary>
        /// Resets without calling Filter: the full data becomes the result, and the stored filters
        /// are dropped so a later Back returns none. The button loses its count because Country is
        /// now null.
        /// </summary>
        private void OnClear()
        {
            Country = null;
            State = null;
            City = null;

            _filteredPharmacies = _pharmaciesData;
            _currentFilters = null;

            SetButtonText();

            RaisePropertyChanged(nameof(CanSelectCountry));
        }

        private enum PickerMode
        {
            Country,
            State,
            City
        }
    }
}
