/*
 * First step of account creation: the user opens a country picker, and the chosen country is
 * stored on a Username that goes to the next screen. Prepare may hand in an existing Username,
 * which is reused so its other fields carry forward. If none was given, one is created on
 * continue.
 */
using Lucy.Core.Common.ViewModels.Base;
using Braritra.Shared.Localization;
using Lucy.Core.Common.Services.Localization;
using MvvmCross.Commands;
using System.Threading.Tasks;
using Lucy.Core.Common.Models;
using System.Collections.Generic;

namespace Lucy.Core.ViewModels.NewAccount.CountrySelection
{
    public class CountrySelectionViewModel : BaseViewModel<Username>
    {
        private readonly IList<Country> _countries;
        private Country _selectedCountry;
        private Username _username;

        public CountrySelectionViewModel()
        {
            Localization = LocalizationService.Localized.CountrySelection;
            PickCountryCommand = new MvxAsyncCommand(OnPickCountryCommand);
            // Continue is enabled only once a country is selected; the SelectedCountry setter
            // raises CanExecuteChanged to refresh it.
            ContinueCommand = new MvxAsyncCommand(OnContinueAsync, () => CanContinue);
            BackCommand = new MvxAsyncCommand(OnBackAsync);

            _countries = LocalizationService.GetCountries();
        }

        private async Task OnPickCountryCommand()
        {
            var selectedCountry =
                await NavigationService.Navigate<CountryPickerViewModel, IEnumerable<SelectionListItem>, SelectionListItem>(_countries);

            // A null result or a non-Country item leaves the previous selection unchanged.
            if (selectedCountry is Country country)
            {
                SelectedCountry = country;
            }
        }

        public Localization.CountrySelection Localization { get; }
        public Country SelectedCountry
        {
            get => _selectedCountry;
            set
            {
                if (!SetProperty(ref _selectedCountry, value))
                    return;

                ContinueCommand.RaiseCanExecuteChanged();
            }
        }
        public MvxAsyncCommand PickCountryCommand { get; }
        public MvxAsyncCommand ContinueCommand { get; }
        public bool CanContinue => SelectedCountry != null;
        public MvxAsyncCommand BackCommand { get; }

        private Task OnBackAsync()   
        {
            return NavigationService.Close(this);
        }

        private async Task OnContinueAsync()
        {
            // The Username is created here only when Prepare supplied none.
            if (_username == null)
            {
                _username = new Username();
            }
            
            // Only the country code is kept on the Username; the next screen uses it to look up
            // consent and legal texts.
            _username.Country = SelectedCountry.CountryCode;

            await NavigationService.Navigate<NewAccountViewModel, Username>(_username);
        }

        public override void Prepare(Username parameter)
        {
            _username = parameter;
        }
    }
}
