/*
 * Loads the pharmacy list once in Initialize and shows it as PharmacyItem rows, with a results
 * subtitle and a filter button. Filtering is handed to PharmacyFilterViewModel, which receives the
 * full data and the current filters and returns new filters plus the filtered pharmacies. The
 * unfiltered list stays in _pharmaciesData, so each filter round starts from all results.
 * SetFiltersCommand is enabled only once data with at least one pharmacy has loaded. Selecting an
 * item opens its details, and going back disposes the support service and then closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Models;
using Lucy.Core.Services.LucyApi;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Lucy.Core.ViewModels.Help.PharmacyLocator
{
    public class PharmacyLocatorViewModel: BaseViewModel
    {
        //Props
        private readonly ISupportService _supportService;
        /// <summary>
        /// Filters last returned by the filter screen, null until then; they feed the count in
        /// FiltersText and the place shown in ResultsText.
        /// </summary>
        private IList<PharmacyFilter> _filters;
        /// <summary>
        /// Unfiltered list from the server; filter results replace Items but never this field.
        /// </summary>
        private IList<PharmacyModel> _pharmaciesData;

        public PharmacyLocatorViewModel(ISupportService supportService)
        {
            _supportService = supportService;
            Localization = LocalizationService.Localized.PharmacyLocator;
            // Tied to CanSetFilters, which changes only when data loads, so RetrieveDataAsync
            // re-raises CanExecuteChanged.
            SetFiltersCommand = new MvxAsyncCommand(OnSetFiltersAsync, () => CanSetFilters);
            ItemSelectedCommand = new MvxAsyncCommand<PharmacyItem>(OnItemSelectedAsync);
            BackCommand = new MvxAsyncCommand(OnBackAsync);
        }

        public MvxAsyncCommand BackCommand { get; }
        public bool CanSetFilters => _pharmaciesData != null && _pharmaciesData.Any();
        /// <summary>
        /// For example, three filters give "Filters (3)". With null or no filters, null is
        /// appended, which adds nothing.
        /// </summary>
        public string FiltersText => Localization.Filters + (_filters == null || !_filters.Any() ? null : $" ({_filters.Count})");
        public MvxObservableCollection<PharmacyItem> Items { get; } = new MvxObservableCollection<PharmacyItem>();
        public MvxAsyncCommand<PharmacyItem> ItemSelectedCommand { get; }
        public Common.Services.Localization.Localization.PharmacyLocator Localization { get; }

        public bool HasItems => Items.Any();

        //Interface
        public override async Task Initialize()
        {
            await base.Initialize();
            await RetrieveDataAsync();
        }

        //Private
        private Task OnBackAsync()
        {
            // The service is disposed before the close starts.
            _supportService.Dispose();
            return NavigationService.Close(this);
        }

        private Task OnItemSelectedAsync(PharmacyItem item) => NavigationService.Navigate<PharmacyDetailsViewModel, PharmacyModel>(item.Model);

        private async Task OnSetFiltersAsync()
        {
            // Passes the full data and the current selection as a tuple and receives the new
            // filters and the filtered list back.
            var result = await NavigationService.Navigate<PharmacyFilterViewModel, (IList<PharmacyModel> pharmacies, IList<PharmacyFilter> selected), (IList<PharmacyFilter> filters, IList<PharmacyModel> pharmacies)>((_pharmaciesData, _filters));
            _filters = result.filters;
            await RaisePropertyChanged(() => FiltersText);

            // Null pharmacies leave the current items in place, while the filters above are still
            // replaced.
            if (result.pharmacies != null)
            {
                Items.ReplaceWith(result.pharmacies.Select(model => new PharmacyItem(model)));
            }

            SetResultsText();
        }

        private async Task RetrieveDataAsync()
        {
            var getDataTask = Task.Run(async () => await _supportService.GetPharmaciesAsync());
            if (!await HandleRequestAsync(getDataTask))
            {
                return;
            }

            var result = getDataTask.Result;
            // A null result or a null Value clears the list; otherwise every model becomes a row.
            _pharmaciesData = result?.Value;
            if (_pharmaciesData == null)
            {
                Items.Clear();
            }
            else
            {
                Items.ReplaceWith(_pharmaciesData.Select(model => new PharmacyItem(model)));
            }

            SetResultsText();

            await RaisePropertyChanged(() => CanSetFilters);
            SetFiltersCommand.RaiseCanExecuteChanged();
        }

        private void SetResultsText()
        {
            var stringBuilder = new StringBuilder(string.Format(Localization.Subtitle, Items.Count));
            // City is preferred over state, and state over country. For example, with state and
            // country filters set, the state's title is appended in parentheses.
            var filterByPlace = _filters?.FirstOrDefault(f => f.Key == PharmacyFilterKeys.City) ?? _filters?.FirstOrDefault(f => f.Key == PharmacyFilterKeys.State) ?? _filters?.FirstOrDefault(f => f.Key == PharmacyFilterKeys.Country);
            if(filterByPlace != null)
            {
                stringBuilder.Append($" ({filterByPlace.Value.Title})");
            }

            ResultsText = stringBuilder.ToString();
            // HasItems is computed from Items, so its change is raised by hand.
            RaisePropertyChanged(nameof(HasItems));
        }

        private string _resultsText;
        public string ResultsText
        {
            get => _resultsText;
            set => SetProperty(ref _resultsText, value);
        }

        public MvxAsyncCommand SetFiltersCommand { get; }
    }
}
