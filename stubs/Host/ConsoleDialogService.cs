// Part of the console host that plays the phone for the Lucy core: the dialogs, banners, toasts and snackbars.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Dialogs;
using Lucy.Core.Common.Services.Localization;

namespace Lucy.Host
{
    /// <summary>
    /// Prints each dialog's text and buttons and asks which button is pressed: 1 the primary, 2 the secondary,
    /// 0 (or anything else) closes it. A snackbar's action runs with the host command "undo".
    /// </summary>
    public class ConsoleDialogService : DialogServiceBase
    {
        private readonly HostConsole _console;
        private Action _snackbarAction;

        public ConsoleDialogService(ILocalizationService localizationService, HostConsole console)
            : base(localizationService)
        {
            _console = console;
        }

        public override void ShowBanner(string message, BannerIconType iconType, ShowDuration duration)
        {
            _console.Out.WriteLine($"[banner {iconType}] {message}");
        }

        public override async Task<DialogResult> ShowGenericAlert(string title, string description, string primaryButtonTitle, string primaryButtonSubtitle = null, string secondaryButtonTitle = null, string secondaryButtonSubtitle = null, bool closeButtonVisible = false, string additionalInfo = null, bool isPrimaryDestructive = false, bool isSecondaryDestructive = false)
        {
            var buttons = new List<string> { $"1) {primaryButtonTitle} {primaryButtonSubtitle}".TrimEnd() };
            if (secondaryButtonTitle != null)
            {
                buttons.Add($"2) {secondaryButtonTitle} {secondaryButtonSubtitle}".TrimEnd());
            }

            if (closeButtonVisible)
            {
                buttons.Add("0) Close");
            }

            var answer = await _console.AskAsync($"[dialog] {title}\n  {description}{(additionalInfo == null ? "" : "\n  " + additionalInfo)}\n  {string.Join("   ", buttons)}");
            switch (answer?.Trim())
            {
                case "1":
                    return DialogResult.PrimaryButton;
                case "2" when secondaryButtonTitle != null:
                    return DialogResult.SecondaryButton;
                default:
                    return DialogResult.CloseButton;
            }
        }

        protected override async Task<bool> ShowTermsAndPrivacyDialog(string title, string description, bool buttonHidden = false)
        {
            var result = await ShowGenericAlert(title, description, buttonHidden ? Localization.OK : Localization.Agree, closeButtonVisible: true);
            return !buttonHidden && result == DialogResult.PrimaryButton;
        }

        protected override async void ShowBlockingAlert(string title, string description, string buttonTitle, Action action)
        {
            await ShowGenericAlert(title, description, buttonTitle);
            action();
        }

        protected override async Task<DialogResult> ShowHomeInfoModal(TransmitterStatus status, string title, string subtitle, string primaryButtonTitle, bool isBatteryFlat = false, bool isSomeUrineOverdue = false)
        {
            if (!string.IsNullOrEmpty(primaryButtonTitle))
            {
                return await ShowGenericAlert($"{title} ({status})", subtitle, primaryButtonTitle, closeButtonVisible: true);
            }

            await _console.AskAsync($"[dialog] {title} ({status})\n  {subtitle}\n  0) Close");
            return DialogResult.CloseButton;
        }

        protected override void ShowToast(string message)
        {
            _console.Out.WriteLine($"[toast] {message}");
        }

        protected override void ShowSnackbar(string message, string buttonText, Action action)
        {
            _snackbarAction = action;
            _console.Out.WriteLine($"[snackbar] {message} ({buttonText}: type \"undo\")");
        }

        /// <summary>
        /// Presses the button of the last snackbar, once.
        /// </summary>
        public bool PressSnackbarButton()
        {
            var action = _snackbarAction;
            _snackbarAction = null;
            action?.Invoke();
            return action != null;
        }
    }
}
