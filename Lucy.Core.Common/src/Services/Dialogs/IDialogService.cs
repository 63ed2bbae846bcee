/*
 * Contract for the app's dialogs, alerts, banners, toasts and snackbars. The awaitable methods
 * return a bool or a DialogResult for the caller to act on, while the void ones only show
 * something and give no result to wait for.
 */
using System;
using System.Threading.Tasks;
using Lucy.Core.Common.Models;
using LocalizationTexts = Lucy.Core.Common.Services.Localization.Localization;

namespace Lucy.Core.Common.Services.Dialogs
{
    public interface IDialogService
    {
        /// <summary>
        /// Optional parameters default to no custom button text, no close button and a
        /// non-destructive style.
        /// </summary>
        Task<bool> ShowAlert(string title, string message, string confirmationButtonText = null, bool closeButtonVisible = false, bool isDestructive = false);

        Task<bool> ShowTwoOptionsAlert(string title, string message, string firstButtonText, string secondButtonText);

        /// <summary>
        /// Only the title, description and primary button title are required; the secondary button,
        /// the subtitles and the extra info default to null.
        /// </summary>
        Task<DialogResult> ShowGenericAlert(string title, string description, string primaryButtonTitle, string primaryButtonSubtitle = null, string secondaryButtonTitle = null, string secondaryButtonSubtitle = null, bool closeButtonVisible = false, string additionalInfo = null, bool isPrimaryDestructive = false, bool isSecondaryDestructive = false);

        void ShowBanner(string message, BannerIconType iconType = BannerIconType.Checkbox, ShowDuration duration = ShowDuration.Short);

        Task<bool> ShowTermsOfUseDialog(string content, bool buttonHidden = false);

        Task<bool> ShowPrivacyPolicyDialog(string content);

        Task ShowPasswordRulesDialog();

        Task ShowNetworkProblemsAlert();

        Task ShowGeneralErrorAlert(string message = null);

        void ShowNetworkProblemsToast();

        void ShowActionFailedToast();

        Task ShowSessionExpiredAlert();

        /// <summary>
        /// The action is handed to the implementation, which decides whether and when it runs.
        /// </summary>
        void ShowUndoSnackbar(string message, Action action);

        /// <summary>
        /// Returns void, so callers cannot await the alert being closed.
        /// </summary>
        void ShowUpdateRequiredAlert();

        /// <summary>
        /// Takes the change-indicator texts from the Localization class, plus the status and two
        /// flags that shape the modal.
        /// </summary>
        Task<DialogResult> ShowHomeInfoModal(LocalizationTexts.ChangeIndicator localization, TransmitterStatus status, bool isBatteryFlat, bool isSomeUrineOverdue);

        Task<DialogResult> ShowTransmitterConnectionFailedDialog(string title, string description, string primaryButton, string secondaryButton);
    }
}
