/*
 * Turns app-level dialog requests into a few platform primitives that subclasses implement: a
 * generic alert, a blocking alert, a terms dialog, a home info modal, a toast, a snackbar and a
 * banner. Each helper picks localized texts and forwards them. Most texts come from the Dialogs
 * section captured at construction. Helpers that return bool report true only when the primary
 * button was chosen. ShowHomeInfoModal maps a transmitter status and battery state to a title, a
 * description and an optional button.
 */
using System;
using System.Threading.Tasks;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Misc;
using Lucy.Core.Common.Services.Localization;
using MvvmCross;
using LocalizationTexts = Lucy.Core.Common.Services.Localization.Localization;

namespace Lucy.Core.Common.Services.Dialogs
{
    public abstract class DialogServiceBase : IDialogService
    {
        protected readonly ILocalizationService LocalizationService;

        protected abstract Task<bool> ShowTermsAndPrivacyDialog(string title, string description, bool buttonHidden = false);
        public abstract void ShowBanner(string message, BannerIconType iconType, ShowDuration duration);
        protected abstract void ShowBlockingAlert(string title, string description, string buttonTitle, Action action);
        public abstract Task<DialogResult> ShowGenericAlert(string title, string description, string primaryButtonTitle, string primaryButtonSubtitle = null, string secondaryButtonTitle = null, string secondaryButtonSubtitle = null, bool closeButtonVisible = false, string additionalInfo = null, bool isPrimaryDestructive = false, bool isSecondaryDestructive = false);
        protected abstract Task<DialogResult> ShowHomeInfoModal(TransmitterStatus status, string title, string subtitle, string primaryButtonTitle, bool isBatteryFlat = false, bool isSomeUrineOverdue = false);
        protected abstract void ShowToast(string message);
        protected abstract void ShowSnackbar(string message, string buttonText, Action action);

        protected DialogServiceBase(ILocalizationService localizationService)
        {
            LocalizationService = localizationService;
            // The Dialogs section object is captured once here. Terms, privacy and password texts
            // are looked up through LocalizationService on every call instead.
            Localization = localizationService.Localized.Dialogs;
        }

        protected LocalizationTexts.Dialogs Localization { get; }

        public async Task<bool> ShowAlert(string title, string message, string confirmationButtonText, bool closeButtonVisible = false, bool isDestructive = false)
        {
            // A null button text falls back to the localized OK; any result other than
            // PrimaryButton gives false.
            var result = await ShowGenericAlert(title, message, confirmationButtonText ?? Localization.OK, closeButtonVisible: closeButtonVisible, isPrimaryDestructive: isDestructive);
            return result == DialogResult.PrimaryButton;
        }

        public async Task<bool> ShowTwoOptionsAlert(string title, string message, string firstButtonText, string secondButtonText)
        {
            // Only the first button counts as true; the second button or any other result gives
            // false.
            var result = await ShowGenericAlert(title, message, firstButtonText, secondaryButtonTitle: secondButtonText);
            return result == DialogResult.PrimaryButton;
        }

        public Task<bool> ShowTermsOfUseDialog(string content, bool buttonHidden = false)
        {
            var title = LocalizationService.Localized.TermsAndConditions.Title;

            // The caller decides whether the confirmation button is hidden.
            return ShowTermsAndPrivacyDialog(title, content, buttonHidden);
        }

        public Task<bool> ShowPrivacyPolicyDialog(string content)
        {
            var title = LocalizationService.Localized.PrivacyPolicy.Title;

            // The privacy policy is always shown with its button hidden.
            return ShowTermsAndPrivacyDialog(title, content, true);
        }

        public async Task ShowPasswordRulesDialog()
        {
            var title = LocalizationService.Localized.PasswordNeeds.Title;
            var description = LocalizationService.Localized.PasswordNeeds.Description;
            // The result is ignored, since the dialog only informs.
            await ShowGenericAlert(title, description, LocalizationService.Localized.Dialogs.OK);
        }

        public async Task ShowNetworkProblemsAlert()
        {
            var title = Localization.NetworkProblemsTitle;
            var description = Localization.NetworkProblemsDescription;
            var button = Localization.OK;

            await ShowAlert(title, description, button);
        }

        public async Task ShowGeneralErrorAlert(string message = null)
        {
            var title = Localization.GeneralErrorTitle;
            // Without a message the SomethingWrong text is used; the button reads TryAgain, but
            // this call only shows the alert and retries nothing.
            message = message ?? Localization.SomethingWrong;
            var button = Localization.TryAgain;

            await ShowAlert(title, message, button);
        }

        public void ShowNetworkProblemsToast()
        {
            ShowToast(Localization.NoInternetConnection);
        }

        public void ShowActionFailedToast()
        {
            ShowToast(Localization.ActionFailed);
        }

        public Task ShowSessionExpiredAlert()
        {
            // Reuses the general error alert, with the session expired text as its message.
            return ShowGeneralErrorAlert(Localization.SessionExpired);
        }

        public void ShowUndoSnackbar(string message, Action action)
        {
            ShowSnackbar(message, Localization.Undo, action);
        }

        public void ShowUpdateRequiredAlert()
        {
            var title = Localization.UpdateRequiredTitle;
            var description = Localization.UpdateRequiredDescription;
            var button = Localization.UpdateRequiredButtonTitle;

            // IDeepLinkHandler is resolved each time the action runs, not when the alert is built.
            void Action()
            {
                Mvx.IoCProvider.Resolve<IDeepLinkHandler>().OpenStore();
            }

            ShowBlockingAlert(title, description, button, Action);
        }

        public Task<DialogResult> ShowHomeInfoModal(LocalizationTexts.ChangeIndicator localization, TransmitterStatus status, bool isBatteryFlat, bool isSomeUrineOverdue)
        {
            string title = null;
            string description = null;
            string button = null;

            // A flat battery takes precedence over the status. Example: Wet with isBatteryFlat
            // true shows the battery low texts, and Wet is still passed to the modal.
            if (isBatteryFlat)
            {
                // Battery flat
                title = localization.BatteryLowModalTitle;
                description = localization.BatteryLowModalDescription;
                button = localization.BatteryLowModalButtonTitle;
            }
            else
            {
                // Statuses not listed leave title, description and button null. Dry, Wet and
                // SomeUrine set no button, so the button stays null for them.
                switch (status)
                {
                    case TransmitterStatus.NoData:
                    case TransmitterStatus.FirstDry:
                        title = localization.StatusNoData;
                        description = localization.NoDataModalDescription;
                        button = localization.Troubleshoot;
                        break;
                    case TransmitterStatus.PoorDataDry:
                    case TransmitterStatus.PoorDataSomeUrine:
                        title = localization.StatusPoorData;
                        description = localization.PoorDataModalDescription;
                        button = localization.Troubleshoot;
                        break;
                    case TransmitterStatus.Dry:
                        title = localization.StatusDry;
                        description = localization.StatusDryModalDescription;
                        break;
                    case TransmitterStatus.Wet:
                        title = localization.StatusWet;
                        description = localization.StatusWetModalDescription;
                        break;
                    case TransmitterStatus.SomeUrine:
                        title = localization.StatusSomeUrine;
                        // Example: SomeUrine with isSomeUrineOverdue true uses the overdue
                        // description, and the flag is also passed to the modal.
                        description = isSomeUrineOverdue ? localization.StatusSomeUrineOverdueModalDescription : localization.StatusSomeUrineModalDescription;
                        break;
                }
            }

            return ShowHomeInfoModal(status, title, description, button, isBatteryFlat, isSomeUrineOverdue);
        }

        public async Task<DialogResult> ShowTransmitterConnectionFailedDialog(string title, string description, string primaryButton, string secondaryButton)
        {
            // The close button is shown, and neither button gets a subtitle.
            return await ShowGenericAlert(title, description, primaryButton, null, secondaryButton, null, true);
        }
    }
}
