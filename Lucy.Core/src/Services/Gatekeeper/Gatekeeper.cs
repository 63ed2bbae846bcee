/*
 * Runs session entry, exit and account deletion. EnterAsync loads the account, stores its id and
 * profile, sets the analytics user and then navigates to the first screen. ExitAsync asks for
 * confirmation when offline notes are still pending. DeleteAccount deletes the account on the
 * server. ExitAsync and a successful DeleteAccount both end in Logout, which tears the session
 * down in a set order and leaves the navigation stack.
 */
using System.Linq;
using System.Threading.Tasks;
using Braritra.Shared.Localization;
using Braritra.Shared.Logging;
using Braritra.Shared.Notifications;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Messages;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services;
using Lucy.Core.Common.Services.Dialogs;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Common.Services.Notifications;
using Lucy.Core.Common.Utilities;
using Lucy.Core.CI;
using Lucy.Core.Services.Misc;
using Lucy.Core.Services.Notes;
using Lucy.Core.Services.Sync;
using Lucy.Core.ViewModels;
using Lucy.Core.ViewModels.QuickGuide;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace Lucy.Core.Services.Gatekeeper
{
    public class Gatekeeper : IGatekeeper
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly ISecurityManager _securityManager;
        private readonly INotificationManager _notificationManager;
        private readonly IUserService _userService;
        private readonly ISyncNotesService _syncNotesService;
        private readonly IOfflineNotesStorageService _offlineNotesStorageService;
        private readonly ILocalizationService _localizationService;
        private readonly IDialogService _dialogService;
        private readonly LucyContext _lucyContext;
        private readonly IMvxMessenger _messenger;
        private readonly ICareAdviceService _careAdviceService;
        private readonly ILogService _logService;

        public Gatekeeper(
            IUserService userService,
            IMvxNavigationService navigationService,
            ISecurityManager securityManager,
            INotificationManager notificationManager,
            IOfflineNotesStorageService offlineNotesStorageService,
            ISyncNotesService syncNotesService,
            ILocalizationService localizationService,
            IDialogService dialogService,
            ILogService logService,
            LucyContext lucyContext,
            IMvxMessenger messenger,
            ICareAdviceService careAdviceService)
        {
            _navigationService = navigationService;
            _securityManager = securityManager;
            _notificationManager = notificationManager;
            _userService = userService;
            _syncNotesService = syncNotesService;
            _offlineNotesStorageService = offlineNotesStorageService;
            _localizationService = localizationService;
            _dialogService = dialogService;
            _lucyContext = lucyContext;
            _messenger = messenger;
            _careAdviceService = careAdviceService;
            _logService = logService;
        }

        /// <summary>
        /// Returns null on success and the failed account response otherwise, so callers tell the
        /// two apart by checking for null.
        /// </summary>
        public async Task<IResponseData> EnterAsync()
        {
            _logService.Info($"Enter invoked in {GetType().Name}");
            // Care advice is invalidated on every entry, including entries where the account fetch
            // below fails.
            _careAdviceService.Invalidate();

            ResponseData<Account> accountResult = await Task.Run(() => _userService.GetAccountAsync(true));
            if (!accountResult.IsSuccessful)
            {
                return accountResult;
            }

            // The REST services below read UserId only once, in their constructors, to build the
            // X-ClientId header. Any service created before this assignment keeps the earlier
            // value.
            _lucyContext.UserId = accountResult.Value.Id;

            _securityManager.User.Profile = accountResult.Value;
            // The email serves as the analytics user id, and Logout clears it.
            AnalyticsHelper.SetUserId(_securityManager.User.Profile.Email);

            // New accounts first see the quick guide; all other accounts go straight to the tabs
            // root.
            if (_lucyContext.IsNewAccount)
            {
                await _navigationService.Navigate<QuickGuideViewModel>();
            }
            else
            {
                await _navigationService.Navigate<TabsRootViewModel>();
            }
            return null;
        }

        public async Task ExitAsync()
        {
            _logService.Info($"Exit invoked in {GetType().Name}");

            // A confirmation is needed here because Logout clears every offline note, so pending
            // unsynced notes would be lost.
            if (_offlineNotesStorageService.OfflineNotes.Any())
            {
                string title = _localizationService.Localized.Dialogs.CancelPendingItemsTitle;
                string message = _localizationService.Localized.Dialogs.CancelPendingItemsDescription;
                string yes = _localizationService.Localized.Dialogs.Yes;
                string no = _localizationService.Localized.Dialogs.No;

                bool result = await _dialogService.ShowTwoOptionsAlert(title, message, yes, no);
                // A false answer returns without logging out, and the notes are kept.
                if (!result)
                {
                    return;
                }
            }

            await Logout();
        }

        public async Task DeleteAccount()
        {
            _logService.Info($"Delete invoked in {GetType().Name}");

            // Notifications are unregistered before the delete request. If the delete fails they
            // stay unregistered while the user remains logged in.
            await _notificationManager.UnregisterAsync();

            ResponseData result = await _userService.DeleteAccount();
            if (result.IsSuccessful)
            {
                AnalyticsHelper.TrackEvent("Account deleted");
                await Logout();
                return;
            }

            // On failure the session stays active; the error is logged and a generic alert is
            // shown.
            _logService.Warn(result.Error, "Delete Account failed");
            await _dialogService.ShowGeneralErrorAlert();
        }

        /// <summary>
        /// Every exit path ends here. Notifications are unregistered first, then the logout message
        /// goes out before the security manager drops the user. Local analytics, notes and sync
        /// state are cleared next, and navigation exits last.
        /// </summary>
        private async Task Logout()
        {
            await _notificationManager.UnregisterAsync();
            _logService.Info($"{nameof(Logout)} invoked in {GetType().Name}");

            // A using declaration disposes this context only when the method finishes. The context
            // therefore covers every step below, including the awaited navigation exit.
            using var _ = _lucyContext.CreateLogoutContext();

            _messenger.Publish(new LogoutMessage(this));
            _securityManager.Logout();

            AnalyticsHelper.ClearUserId();
            _offlineNotesStorageService.ClearAllNotes();
            _syncNotesService.StopSyncNotes();

            await _navigationService.Exit();
        }
    }
}
