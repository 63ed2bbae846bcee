/*
 * Base for the app's MvvmCross view models: it resolves shared services from the IoC container,
 * tracks the visible view model and releases messenger subscriptions when a LogoutMessage arrives.
 * HandleRequestAsync awaits a request while IsLoading is set and routes a failed response through
 * HandleRequestError, which maps known exception types to fixed reactions and everything else to
 * the chosen ErrorAction. Validation is deferred until ActivateValidation: until then Validate
 * reports valid, and afterwards it stores ValidateCore's result in IsValid. The generic subclasses
 * add the navigation parameter and, for result-returning view models, cancel the pending result
 * when the view finishes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Braritra.Shared.Rest.Exceptions;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Messages;
using Lucy.Core.Common.Services;
using Lucy.Core.Common.Services.Network;
using Lucy.Core.Common.Services.Dialogs;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.LucyApi.Rest;
using static Lucy.Core.Common.Services.Localization.Localization;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Braritra.Shared.Logging;
using Lucy.Core.Common.ViewModels.SignIn;
using MvvmCross.ViewModels;

namespace Lucy.Core.Common.ViewModels.Base
{
    public abstract class BaseViewModel : MvxViewModel
    {
        private bool _isLoading;

        /// <summary>
        /// Services are resolved in field initializers, so they are available in derived
        /// constructors and must be registered before any view model is created.
        /// </summary>
        protected readonly ILocalizationService LocalizationService = Mvx.IoCProvider.Resolve<ILocalizationService>();
        protected readonly IMvxNavigationService NavigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
        protected readonly IDialogService DialogService = Mvx.IoCProvider.Resolve<IDialogService>();
        protected readonly ILogService LogService = Mvx.IoCProvider.Resolve<ILogService>();
        protected readonly IGatekeeper Gatekeeper = Mvx.IoCProvider.Resolve<IGatekeeper>();
        protected readonly IMvxMessenger Messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
        protected readonly IViewTracker ViewTracker = Mvx.IoCProvider.Resolve<IViewTracker>();
        protected readonly INetworkConnectivityService NetworkConnectivityService = Mvx.IoCProvider.Resolve<INetworkConnectivityService>();
        /// <summary>
        /// Tokens added here are disposed together on logout, so subclasses can add their own
        /// subscriptions to have them released too.
        /// </summary>
        protected readonly IList<MvxSubscriptionToken> MessengerTokens = new List<MvxSubscriptionToken>();

        /// <summary>
        /// True until ActivateValidation is called and again after ResetValidation; while true,
        /// Validate skips ValidateCore.
        /// </summary>
        protected bool IsValidationDeferred { get; private set; } = true;

        private bool _isValid = true;

        protected BaseViewModel()
        {
            DialogsLocalization = LocalizationService.Localized.Dialogs;

            // The logout subscription is itself stored in MessengerTokens, so after OnLogout this
            // view model receives no further logout messages.
            MessengerTokens.Add(Messenger.Subscribe<LogoutMessage>(_ => OnLogout()));
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            ViewTracker.SetCurrentViewModel(this);
        }

        /// <summary>
        /// Overrides should call the base so the tokens are still disposed.
        /// </summary>
        protected virtual void OnLogout()
        {
            foreach (var messengerToken in MessengerTokens)
            {
                messengerToken.Dispose();
            }

            MessengerTokens.Clear();
        }

        protected async Task<bool> HandleRequestAsync<TResponse>(
            Task<TResponse> requestTask,
            ErrorAction generalErrorAction = ErrorAction.Toast,
            Action<Exception> customErrorHandler = null)
            where TResponse : IResponseData
        {
            // IsLoading is set for the awaited request, and failure is read from the response's
            // IsSuccessful and Error rather than caught.
            IsLoading = true;

            var response = await requestTask;

            IsLoading = false;

            if (response.IsSuccessful)
            {
                return true;
            }
            else
            {
                LogService.Info(response.Error, $"HandleRequest exception in {GetType().Name}");

                await HandleRequestError(response.Error, generalErrorAction, customErrorHandler);

                return false;
            }
        }

        protected async Task HandleRequestError(
            Exception exception,
            ErrorAction generalErrorAction = ErrorAction.Toast,
            Action<Exception> customErrorHandler = null)
        {
            if (exception == null)
            {
                return;
            }

            // ErrorAction.None relies on customErrorHandler for unrecognised errors, so None with
            // no handler is rejected up front, even when the exception would match a specific case
            // below.
            if (generalErrorAction == ErrorAction.None && customErrorHandler == null)
            {
                throw new ArgumentNullException(nameof(customErrorHandler));
            }

            // Known exception types get fixed reactions whatever generalErrorAction is:
            // cancellation is ignored, an unreachable service shows a toast, invalid credentials
            // open the re-enter-password screen, logged-out or forbidden shows an alert and then
            // exits through Gatekeeper, and a failed precondition records an analytics event and
            // asks for an app update.
            switch (exception)
            {
                case OperationCanceledException _:
                    break;
                case ServiceUnreachableException _:
                    DialogService.ShowNetworkProblemsToast();
                    break;
                case InvalidCredentialException _:
                    await NavigationService.Navigate<ReEnterPasswordViewModel>();
                    break;
                case LoggedOutException _:
                case ForbiddenException _:
                    var title = DialogsLocalization.GeneralErrorTitle;
                    var message = DialogsLocalization.ForbiddenDescription;
                    var button = DialogsLocalization.OK;
                    await DialogService.ShowAlert(title, message, button, false, false);
                    await Gatekeeper.ExitAsync();
                    break;
                case Braritra.Shared.Rest.Exceptions.PreconditionFailedException _:
                    AnalyticsHelper.TrackEvent("App update required", ("AppApiVersion", RestLucyService.ApiVersion));
                    DialogService.ShowUpdateRequiredAlert();
                    break;
                // Only other exceptions use generalErrorAction; for example, a generic exception
                // with ErrorAction.Alert awaits the general error alert.
                default:
                    switch (generalErrorAction)
                    {
                        case ErrorAction.None:
                            customErrorHandler(exception);
                            break;
                        case ErrorAction.Toast:
                            DialogService.ShowActionFailedToast();
                            break;
                        case ErrorAction.Alert:
                            await DialogService.ShowGeneralErrorAlert();
                            break;
                        default:
                            throw new System.ArgumentOutOfRangeException();
                    }

                    break;
            }
        }

        public virtual bool ModalPresentation => false;

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                // OnIsLoadingChanged fires only when the value actually changes.
                if (SetProperty(ref _isLoading, value))
                {
                    OnIsLoadingChanged();
                }
            }
        }

        protected virtual void OnIsLoadingChanged()
        {
        }

        public Dialogs DialogsLocalization { get; }

        /// <summary>
        /// Turns validation on and resets IsValid to true, so the next Validate call runs
        /// ValidateCore.
        /// </summary>
        protected void ActivateValidation()
        {
            IsValidationDeferred = false;
            IsValid = true;
        }

        /// <summary>
        /// Defers validation again, so Validate reports valid without checking until
        /// ActivateValidation.
        /// </summary>
        protected void ResetValidation()
        {
            IsValidationDeferred = true;
            IsValid = true;
        }

        protected bool IsValid
        {
            get => _isValid;
            private set
            {
                if (SetProperty(ref _isValid, value))
                {
                    OnIsValidChanged();
                }
            }
        }

        protected virtual void OnIsValidChanged()
        {
        }

        protected bool Validate()
        {
            // Before ActivateValidation this returns true even with empty fields; afterwards
            // ValidateCore's result is stored, and OnIsValidChanged fires only when IsValid flips.
            IsValid = IsValidationDeferred ? true : ValidateCore();
            return IsValid;
        }

        /// <summary>
        /// Has no rules by default, so a subclass without an override is always valid.
        /// </summary>
        protected virtual bool ValidateCore()
        {
            return true;
        }
    }

    /// <summary>
    /// Adds the typed navigation parameter, which MvvmCross passes to Prepare.
    /// </summary>
    public abstract class BaseViewModel<T> : BaseViewModel, IMvxViewModel<T>
    {
        public abstract void Prepare(T parameter);
    }

    public abstract class BaseViewModel<TParameter, TResult> : BaseViewModel<TParameter>, IMvxViewModel<TParameter, TResult>
    {
        /// <summary>
        /// The source whose task completes a navigation that awaits this view model's result.
        /// </summary>
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // Only a finishing view cancels the pending result. TrySetCanceled does nothing if a
            // result was already set, and nothing happens when no source was assigned.
            if (viewFinishing)
            {
                CloseCompletionSource?.TrySetCanceled();
            }

            base.ViewDestroy(viewFinishing);
        }
    }
}
