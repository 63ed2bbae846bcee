/*
 * Edits the signed-in user's display name, phone number and country. Prepare fills the fields from
 * the Account passed in by navigation and marks that account's country in the country list. The
 * picker returns a new country and refreshes the phone prefix hint. Saving is enabled only when
 * something differs from that Account; the save then validates the phone number, sends a
 * ProfileModel to the user service and, on success, patches the cached user profile before
 * closing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Utilities;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Services.Misc;
using Lucy.Core.ViewModels.NewAccount.CountrySelection;
using Lucy.Core.Validators;
using MvvmCross.Commands;

namespace Lucy.Core.ViewModels.Menu.MyAccount
{
    public class EditProfileViewModel : BaseViewModel<Account>
    {
        private readonly IUserService _userService;
        private readonly ISecurityManager _securityManager;
        private readonly ICareAdviceService _careAdviceService;
        private readonly IPhoneNumberService _phoneNumberService;
        /// <summary>
        /// Country list loaded once in the constructor and handed to the picker. Prepare marks the
        /// entry matching the account's country as Selected.
        /// </summary>
        private readonly IList<Country> _countries;
        /// <summary>
        /// The Account given to Prepare. CanSave compares the edited fields against it.
        /// </summary>
        private Account _account;
        private string _name;
        private string _initials;
        private string _phoneNumber;
        private string _phoneNumberErrorMessage;
        private Country _selectedCountry;
        private string _phoneNumberInitValue;

        public EditProfileViewModel(IUserService userService, ISecurityManager securityManager, ICareAdviceService careAdviceService, IPhoneNumberService phoneNumberService)
        {
            _userService = userService;
            _securityManager = securityManager;
            _careAdviceService = careAdviceService;
            _phoneNumberService = phoneNumberService;
            Localization = LocalizationService.Localized.ProfileInformation;
            SaveCommand = new MvxAsyncCommand(OnSaveAsync, CanSave);
            BackCommand = new MvxAsyncCommand(()=>NavigationService.Close(this));
            PickCountryCommand = new MvxAsyncCommand(OnPickCountryCommand);
            _countries = LocalizationService.GetCountries();
        }

        public Localization.ProfileInformation Localization { get; }

        public string Name
        {
            get => _name;
            set
            {
                if (SetProperty(ref _name, value))
                {
                    SaveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public string Initials
        {
            get => _initials;
            set => SetProperty(ref _initials, value);
        }

        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                if (SetProperty(ref _phoneNumber, value))
                {
                    SaveCommand.RaiseCanExecuteChanged();
                    // Each phone edit re-runs ValidateCore, which updates PhoneNumberErrorMessage.
                    Validate();
                }
            }
        }

        public string PhoneNumberErrorMessage
        {
            get => _phoneNumberErrorMessage;
            set => SetProperty(ref _phoneNumberErrorMessage, value);
        }

        public Country SelectedCountry
        {
            get => _selectedCountry;
            set
            {
                if (SetProperty(ref _selectedCountry, value))
                {
                    SaveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public string AccountType => _account == null ? null : _account.IsOwner ?
            LocalizationService.Localized.FamilyMember.TeamOwner : LocalizationService.Localized.FamilyMember.TeamMember;

        public string Email => _account?.Email;
        public MvxAsyncCommand SaveCommand { get; }
        public MvxAsyncCommand BackCommand { get; }
        public MvxAsyncCommand PickCountryCommand { get; }

        public string PhoneNumberInitValue
        {
            get => _phoneNumberInitValue;
            set => SetProperty(ref _phoneNumberInitValue, value);
        }

        public override void Prepare(Account parameter)
        {
            _account = parameter;
            Name = parameter?.DisplayName;
            Initials = UsernameInitialsHelper.GetInitials(Name);
            PhoneNumber = parameter?.PhoneNumber;

            // When the account has no country, SelectedCountry stays null, so CanSave stays false
            // until a country is picked.
            if (string.IsNullOrEmpty(parameter?.Country))
            {
                return;
            }

            SelectedCountry = new Country(parameter.Country, LocalizationService.GetLocalizedCountryByCode(parameter.Country));
            // Here the hint prefix comes from the phone service's Prefix. A country picked later
            // uses GetPrefixForCountry instead.
            PhoneNumberInitValue = $"+{_phoneNumberService.Prefix}";
            var country = _countries.FirstOrDefault(c => c.CountryCode == parameter.Country);

            if (country != null)
            {
                country.Selected = true;
            }
        }

        /// <summary>
        /// An empty phone number always passes because the number is optional. Otherwise only the
        /// first validator error message is shown.
        /// </summary>
        protected override bool ValidateCore()
        {
            PhoneNumberErrorMessage = null;
            var result = new PhoneNumberValidator(LocalizationService, _phoneNumberService).Validate(new PhoneNumber(PhoneNumber));

            if (result.IsValid || string.IsNullOrEmpty(PhoneNumber))
            {
                return true;
            }

            PhoneNumberErrorMessage = result.Errors?.FirstOrDefault()?.ErrorMessage;
            return false;
        }

        private async Task OnSaveAsync()
        {
            ActivateValidation();

            if (!Validate())
            {
                return;
            }

            // Blank or whitespace-only numbers are sent as null, so "  " becomes null.
            var phoneNumber = string.IsNullOrWhiteSpace(PhoneNumber) ? null : PhoneNumber;
            var profile = new ProfileModel(Name, phoneNumber, SelectedCountry.CountryCode);

            // When the request reports failure, the screen stays open and the edits are kept.
            var result = await HandleRequestAsync(Task.Run(() => _userService.UpdateProfile(profile)));

            if (result)
            {
                // The in-memory profile is patched with the values just sent, so the account
                // menu's name, read from this profile, shows the change. The care advice service
                // is invalidated only when a profile was patched.
                if (_securityManager.User?.Profile != null)
                {
                    _securityManager.User.Profile.DisplayName = Name;
                    _securityManager.User.Profile.Country = SelectedCountry.CountryCode;
                    _securityManager.User.Profile.PhoneNumber = phoneNumber;
                    _careAdviceService.Invalidate();
                }

                await NavigationService.Close(this);
            }
        }

        private async Task OnPickCountryCommand()
        {
            // A cancelled pick, or a result that is not a Country, keeps the previous selection.
            // The prefix hint is recalculated either way.
            if (await NavigationService.Navigate<CountryPickerViewModel, IEnumerable<SelectionListItem>, SelectionListItem>(_countries) is Country selectedCountry)
            {
                SelectedCountry = selectedCountry;
            }
            PhoneNumberInitValue = $"+{_phoneNumberService.GetPrefixForCountry(SelectedCountry?.CountryCode)}";
        }

        private bool CanSave()
        {
            // Requires a country, a non-blank name and at least one change from the prepared
            // Account. For example, keeping name and country but changing the phone from null to
            // "123" gives true; leaving all three unchanged gives false.
            return SelectedCountry != null
                && !string.IsNullOrEmpty(Name?.Trim())
                && (Name != _account.DisplayName || PhoneNumber != _account.PhoneNumber
                                                 || SelectedCountry?.CountryCode != _account.Country);
        }
    }
}
