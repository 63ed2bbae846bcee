/*
 * Drives the welcome screen reached after onboarding, whose commands lead to sign-in or to account
 * creation, and runs launch checks each time the view appears. ValidateCurrentState first offers
 * an optional update, then records the device language, unregistering notifications if a signed-in
 * user's language changed. A signed-in user is then validated against the server and sent through
 * the gatekeeper; otherwise only the server API version is checked. IsLoading is raised as the
 * view appears and cleared on check outcomes or when the view goes away.
 */
using System;
using System.Globalization;
using System.Security.Claims;
using System.Threading.Tasks;
using Braritra.Shared.Localization;
using Braritra.Shared.Logging;
using Lucy.Core.Common.Services;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Common.Services.LucyApi.Rest;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.Storage;
using Lucy.Core.Common.Services.Notifications;
using Lucy.Core.Common.Services.Misc;
using Lucy.Core.Common.Services.Dialogs;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Common.ViewModels.SignIn;
using Lucy.Core.ViewModels.NewAccount.CountrySelection;
using Braritra.Shared.Rest.Exceptions;
using MvvmCross;
using MvvmCross.Commands;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Services.LucyApi;
using Lucy.Core.Services.Misc;
using Xamarin.Essentials;

namespace Lucy.Core.ViewModels
{
    public class WelcomeViewModel
        : BaseViewModel
    {
        private readonly IUserService _userService;
        private readonly ISecurityManager _securityManager;
        private readonly ISupportService _supportService;
        private readonly IDeepLinkHandler _deepLinkHandler;
        private readonly ILocalSettings _localSettings;
        private readonly INotificationManager _notificationManager;
      
        public WelcomeViewModel(
            IUserService userService,
            ISecurityManager securityManager,
            ISupportService supportService, 
            IDeepLinkHandler deepLinkHandler,
            ILocalSettings localSettings,
            INotificationManager notificationManager
            )
        {
            _userService = userService;
            _securityManager = securityManager;
            _supportService = supportService;
            _deepLinkHandler = deepLinkHandler;
            _localSettings = localSettings;
            _notificationManager = notificationManager;

            Localization = LocalizationService.Localized.Welcome;

            SignInCommand = new MvxAsyncCommand(OnSignIn);
            CreateAccountCommand = new MvxAsyncCommand(OnCreateAccount);

        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // Runs after base initialization; the phone number service is resolved from the
            // container rather than injected.
            Mvx.IoCProvider.Resolve<IPhoneNumberService>().Initialize();
           
        }

        public string AppVersionNumber => AppInfo.VersionString;
        /// <summary>
        /// Prefixes the raw version string, so 1.4.0 becomes v1.4.0.
        /// </summary>
        public string AppVersion => $"v{AppVersionNumber}";

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            IsLoading = true;
            
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // The returned task is not awaited, so ViewAppeared returns while the checks,
            // including any update dialog, are still running.
            ValidateCurrentState();
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            IsLoading = false;
        }


        
        private async Task ValidateCurrentState()
        {
            await CheckAppVersion();
            
            //save language
            if (String.IsNullOrEmpty(_localSettings.DeviceLanguage)) 
            {
                // Only fills the stored language when none is saved yet, so on that first run the
                // comparison below finds no change.
                _localSettings.DeviceLanguage = System.Globalization.CultureInfo.CurrentCulture.Name;
            }

            // Example: stored en-US, current culture de-DE, user signed in. The stored value
            // becomes de-DE and notifications are unregistered; a signed-out user's language
            // change is not stored here.
            if (_securityManager.User.Identity.IsAuthenticated && _localSettings.DeviceLanguage != System.Globalization.CultureInfo.CurrentCulture.Name)
            {
                _localSettings.DeviceLanguage = System.Globalization.CultureInfo.CurrentCulture.Name;

                await _notificationManager.UnregisterAsync();
            }

            if (_securityManager.User.Identity.IsAuthenticated)
            {
                await CheckUserAccessAsync();
            } 
            else
            {
                await CheckApiVersion();
            }
        }

        private async Task CheckAppVersion()
        {
            var serverResponse = await _supportService.GetLatestAppVersion();
            if (serverResponse.IsSuccessful)
            {
                var latestVersion = serverResponse.Value.LatestAppVersion;

                // Plain string equality, so any difference from the running version string, such
                // as 1.2 versus 1.2.0, counts as a different version.
                if (!latestVersion.Equals(AppVersionNumber))//else nothing to do
                {
                    //check latest seen version
                    var latestVersionMatchesPreviousVersion = _localSettings.UpdateDismissVersion == latestVersion;

                    if (latestVersionMatchesPreviousVersion)
                    {
                        // For a version already offered, the dialog is skipped while the last
                        // dismissal is under seven days old or after two dismissals. Example:
                        // count 1, dismissed ten days ago; the dialog is shown again and the count
                        // becomes 2, after which this version is never offered again.
                        if (_localSettings.UpdateDismissDate > DateTime.Now.AddDays(-7) || _localSettings.UpdateDismissCount > 1)
                        {
                            // Don't show update dialog again if the user has dismissed the update within a week or has dismissed it more than one time.
                            return;
                        }
                    }

                    string title = DialogsLocalization.UpdateOptionalTitle;
                    string text = DialogsLocalization.UpdateOptionalDescription;
                    string positiveOption = DialogsLocalization.UpdateOptionalPrimaryButtonTitle;
                    // The secondary button label changes once this version has been offered
                    // before.
                    string negativeOption = latestVersionMatchesPreviousVersion ? DialogsLocalization.UpdateOptionalSecondaryButtonDismissTitle : DialogsLocalization.UpdateOptionalSecondaryButtonTitle;

                    bool result = await DialogService.ShowTwoOptionsAlert(title, text, positiveOption, negativeOption);

                    // Save dismiss result in app settings
                    _localSettings.UpdateDismissDate = DateTime.Now;
                    // Stored whichever button was chosen; a new latest version resets the count to
                    // 1.
                    _localSettings.UpdateDismissVersion = latestVersion;
                    _localSettings.UpdateDismissCount = latestVersionMatchesPreviousVersion ? _localSettings.UpdateDismissCount + 1 : 1;

                    if (result)
                    {
                        _deepLinkHandler.OpenStore();
                    }
                }
            }
        }

        private async Task CheckApiVersion()
        {
            try
            {
                var response = await _supportService.GetApiVersion();

                IsLoading = false;

                // The update alert is reached two ways: an error returned in the response, matched
                // by exact type so a subclass does not count, or the same exception thrown by the
                // call.
                if (response.Error?.GetType() == typeof(PreconditionFailedException))
                {
                    DialogService.ShowUpdateRequiredAlert();
                }
            }
            catch (PreconditionFailedException)
            {
                IsLoading = false;
                DialogService.ShowUpdateRequiredAlert();
            }
            catch (Exception ex)
            {
                // Any other failure only clears loading.
                IsLoading = false;
            }
        }

        private async Task CheckUserAccessAsync()
        {
            // Make a call to API and based on result make a decision.
            var response = await _userService.ValidateProfileAsync();
            // Only these three error types stop here; any other failure, or success, continues to
            // the gatekeeper.
            if (!response.IsSuccessful)
            {
                switch (response.Error)
                {
                    case ForbiddenException e:
                        IsLoading = false;
                        return;

                    case InvalidCredentialException e:
                        IsLoading = false;
                        // Invalid credentials send the user to re-enter a password instead of
                        // continuing.
                        await NavigationService.Navigate<ReEnterPasswordViewModel>();
                        return;

                    case PreconditionFailedException e:
                        IsLoading = false;
                        DialogService.ShowUpdateRequiredAlert();
                        // Records the API version this app uses alongside the event.
                        Braritra.Shared.Logging.AnalyticsHelper.TrackEvent("App update required", ("AppApiVersion", RestLucyService.ApiVersion));
                        return;
                }
            }

            // Start the gatekeeper here like this.
            var gatekeeperResponse = await Gatekeeper.EnterAsync();

            // A null gatekeeper response leaves IsLoading unchanged and passes null to
            // HandleRequestError.
            if (gatekeeperResponse?.Error != null)
            {
                IsLoading = false;
            }
            await HandleRequestError(gatekeeperResponse?.Error);
        }

        private async Task OnCreateAccount()
        {
            await NavigationService.Navigate<CountrySelectionViewModel>();
        }

        private async Task OnSignIn()
        {
            await NavigationService.Navigate<SignIn.SignInViewModel>();
        }

        public IMvxAsyncCommand SignInCommand { get; }
        public IMvxAsyncCommand CreateAccountCommand { get; }
        public Localization.Welcome Localization { get; }
    }
}
