/*
 * Confirms and then deletes the signed-in user's account. The delete command shows an alert naming
 * the user's email, and only if the user confirms does it call the gatekeeper's DeleteAccount
 * while IsLoading is set. The back command just closes the screen.
 */
using System.Threading.Tasks;
using Lucy.Core.Common.Services;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.ViewModels.Base;
using MvvmCross.Commands;

namespace Lucy.Core.ViewModels.Menu.MyAccount
{
    public class DeleteAccountViewModel : BaseViewModel
    {
        private readonly IGatekeeper _gatekeeper;
        private readonly ISecurityManager _securityManager;

        public DeleteAccountViewModel(IGatekeeper gatekeeper, ISecurityManager securityManager)
        {
            _gatekeeper = gatekeeper;
            _securityManager = securityManager;
            Localization = LocalizationService.Localized.DeleteAccount;
            DeleteAccountCommand = new MvxAsyncCommand(OnDeleteAccount);
            BackCommand = new MvxAsyncCommand(OnBack);
        }

        public Localization.DeleteAccount Localization { get; }

        public MvxAsyncCommand DeleteAccountCommand { get; }
        public MvxAsyncCommand BackCommand { get; }

        private async Task OnDeleteAccount()
        {
            // The localized title is a format string whose {0} placeholder receives the signed-in
            // user's email.
            var title = string.Format(Localization.DeleteAccountDialogTitle, _securityManager.User.Identity.Email);
            var description = Localization.DeleteAccountDialogDescription;
            var yes = Localization.Delete;

            // A false result, meaning the user declined, leaves the account untouched.
            if (!await DialogService.ShowAlert(title, description, yes, true, true))
            {
                return;
            }

            IsLoading = true;
            await _gatekeeper.DeleteAccount();
            IsLoading = false;
        }

        private Task OnBack()
        {
            return NavigationService.Close(this);
        }
    }
}
