/*
 * Drives the account menu. The constructor creates one command per action and then a fixed list of
 * MyAccountItem rows that hold those commands. A tapped row goes through ItemSelectedCommand to
 * its own command. Each action navigates to another screen, opens a legal document, or, for
 * sign-out, asks for confirmation and calls the gatekeeper. The shown name and initials are
 * refreshed from the security manager's user profile each time the view appears.
 */
using System.Threading.Tasks;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Utilities;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Services.Misc;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Lucy.Core.ViewModels.Menu.MyAccount
{
    public class MyAccountViewModel : BaseViewModel
    {
        private readonly ISecurityManager _securityManager;
        private readonly IGatekeeper _gatekeeper;
        private readonly ILegalService _legalService;
        private string _name;


        public MyAccountViewModel(ILocalizationService localizationService, ISecurityManager securityManager,
            IGatekeeper gatekeeper, ILegalService legalService)
        {
            _securityManager = securityManager;
            _gatekeeper = gatekeeper;
            _legalService = legalService;
            Localization = localizationService.Localized.MyAccount;
            LogoutCommand = new MvxAsyncCommand(OnLogout);
            DeleteAccountCommand = new MvxAsyncCommand(OnDeleteAccount);
            ShowPrivacyPolicyCommand = new MvxAsyncCommand(OnShowPrivacyPolicy);
            ShowTermsAndConditionsCommand = new MvxAsyncCommand(OnShowTermsAndConditions);
            ChangePasswordCommand = new MvxAsyncCommand(OnChangePassword);
            ProfileInformationCommand = new MvxAsyncCommand(OnProfileInformation);
            ItemSelectedCommand = new MvxAsyncCommand<MyAccountItem>(OnItemSelected);
            BackCommand = new MvxAsyncCommand(OnBack);
            // Must run after all commands are created, because each item keeps the command
            // reference it receives and would otherwise hold null.
            PopulateItems();
        }

        private void PopulateItems()
        {
            // Rows appear in this order, and each one's Id comes from its item type.
            this.Items = new MvxObservableCollection<MyAccountItem>(new[]
            {
                new MyAccountItem(MyAccountItemType.ProfileInformation, Localization.ProfileInformation, ProfileInformationCommand),
                new MyAccountItem(MyAccountItemType.ChangePassword, Localization.ChangePassword, ChangePasswordCommand),
                new MyAccountItem(MyAccountItemType.TermsAndConditions, Localization.Terms, ShowTermsAndConditionsCommand),
                new MyAccountItem(MyAccountItemType.PrivacyPolicy, Localization.PrivacyPolicy, ShowPrivacyPolicyCommand),
                new MyAccountItem(MyAccountItemType.SignOut, Localization.SignOut, LogoutCommand),
                new MyAccountItem(MyAccountItemType.DeleteAccount, Localization.DeleteAccount, DeleteAccountCommand)
            });
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            // Read on every appearance so a name changed on the profile edit screen, which patches
            // this same profile, shows up on return. A missing user or profile gives an empty
            // string.
            Name = _securityManager.User?.Profile?.DisplayName ?? string.Empty;
        }

        public string Name
        {
            get => _name;
            set
            {
                if (SetProperty(ref _name, value))
                {
                    // Initials is computed from Name, so bindings are told it changed too.
                    RaisePropertyChanged(nameof(Initials));
                }
            }
        }

        public string Initials => UsernameInitialsHelper.GetInitials(Name);
        public MvxObservableCollection<MyAccountItem> Items { get; private set; }
        public Localization.MyAccount Localization { get; }
        public MvxAsyncCommand LogoutCommand { get; }
        public MvxAsyncCommand DeleteAccountCommand { get; }
        public MvxAsyncCommand ShowPrivacyPolicyCommand { get; }
        public MvxAsyncCommand ShowTermsAndConditionsCommand { get; }
        public MvxAsyncCommand ChangePasswordCommand { get; }
        public MvxAsyncCommand ProfileInformationCommand { get; }
        public MvxAsyncCommand<MyAccountItem> ItemSelectedCommand { get; }
        public MvxAsyncCommand BackCommand { get; }

        /// <summary>
        /// Opens the confirmation screen. The dialog and the actual deletion happen in
        /// DeleteAccountViewModel.
        /// </summary>
        private Task OnDeleteAccount()
        {
            return NavigationService.Navigate<DeleteAccountViewModel>();
        }

        private async Task OnLogout()
        {
            var title = Localization.SignOutDialogTitle;
            var description = Localization.SignOutDialogDescription;
            var yes = DialogsLocalization.Yes;

            // A declined dialog returns before any loading state or sign-out.
            if (!await DialogService.ShowAlert(title, description, yes, true, false))
            {
                return;
            }

            // IsLoading is set while ExitAsync runs and cleared after it completes.
            IsLoading = true;
            await _gatekeeper.ExitAsync();
            IsLoading = false;
        }

        private Task OnShowTermsAndConditions()
        {
            return _legalService.ShowTermsOfUse(null, true);
        }

        private Task OnShowPrivacyPolicy()
        {
            return _legalService.ShowPrivacyPolicy(null);
        }

        private Task OnProfileInformation()
        {
            // The profile screen loads the account itself, so no parameter is passed.
            return NavigationService.Navigate<ProfileInformationViewModel>();
        }

        private Task OnChangePassword()
        {
            return NavigationService.Navigate<ChangePasswordViewModel>();
        }

        /// <summary>
        /// Runs the command stored on the tapped row, so adding a row needs no change here.
        /// </summary>
        private Task OnItemSelected(MyAccountItem item)
        {
            return item.ItemTapCommand.ExecuteAsync();
        }

        private Task OnBack()
        {
            return NavigationService.Close(this);
        }
    }
}
