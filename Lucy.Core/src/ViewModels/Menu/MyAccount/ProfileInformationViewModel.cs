/*
 * Shows the signed-in user's account details, read-only. Each time the view appears it fetches the
 * account from the user service and re-announces every displayed property, all of which are
 * computed from that one Account. The edit command passes the same Account to
 * EditProfileViewModel, and the reload on return shows any saved changes.
 */
using System.Threading.Tasks;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Utilities;
using Lucy.Core.Common.ViewModels.Base;
using MvvmCross.Commands;

namespace Lucy.Core.ViewModels.Menu.MyAccount
{
    public class ProfileInformationViewModel : BaseViewModel
    {
        private readonly IUserService _userService;
        private Account _account;

        public ProfileInformationViewModel(IUserService userService)
        {
            _userService = userService;
            Localization = LocalizationService.Localized.ProfileInformation;
            EditCommand = new MvxAsyncCommand(() => NavigationService.Navigate<EditProfileViewModel, Account>(_account));
            BackCommand = new MvxAsyncCommand(() => NavigationService.Close(this));
        }

        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            IsLoading = true;
            ResponseData<Account> result = null;
            // The lambda captures the result because HandleRequestAsync only receives the task. If
            // the request fails, result stays null and every property below becomes null.
            await HandleRequestAsync(Task.Run(async () => result = await _userService.GetAccountAsync(true)));
            _account = result?.Value;

            // These properties are computed from _account and have no setters, so each change has
            // to be announced explicitly.
            await RaisePropertyChanged(nameof(Name));
            await RaisePropertyChanged(nameof(Initials));
            await RaisePropertyChanged(nameof(Email));
            await RaisePropertyChanged(nameof(PhoneNumber));
            await RaisePropertyChanged(nameof(Location));
            await RaisePropertyChanged(nameof(AccountType));
            IsLoading = false;
        }

        public string Name => _account?.DisplayName;

        public string Initials => UsernameInitialsHelper.GetInitials(Name);

        public string PhoneNumber => _account?.PhoneNumber;

        /// <summary>
        /// Shows the localized country name for the account's country code.
        /// </summary>
        public string Location => LocalizationService.GetLocalizedCountryByCode(_account?.Country);

        public string AccountType => _account == null ? null : _account.IsOwner ? 
            LocalizationService.Localized.FamilyMember.TeamOwner : LocalizationService.Localized.FamilyMember.TeamMember;

        public string Email => _account?.Email;
        public Localization.ProfileInformation Localization { get; }
        public MvxAsyncCommand EditCommand { get; }
        public MvxAsyncCommand BackCommand { get; }
    }
}
