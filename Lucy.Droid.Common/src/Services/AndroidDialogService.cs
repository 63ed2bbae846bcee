/*
 * Android implementation of the shared dialog service, covering banners, generic and blocking
 * alerts, a status info modal, snackbars, a terms dialog and toasts. Every entry point goes
 * through ShowInMainThread, which looks up the current top activity and posts the UI work to the
 * main thread. When no live activity exists, it runs a fallback instead. Methods that return a
 * result turn button callbacks into a TaskCompletionSource, so callers can await which button was
 * pressed. Three toast fields suppress repeated identical toasts and let AndroidAppStateService
 * cancel the visible toast on entering the background.
 */
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Xamarin.Essentials;
using FrameLayout = Android.Widget.FrameLayout;
using Activity = Android.App.Activity;
using System;
using System.Threading.Tasks;
using Google.Android.Material.Snackbar;
using MvvmCross.Platforms.Android;
using Braritra.Shared.Localization;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Dialogs;
using Lucy.Core.Common.Services.Localization;
using Lucy.Droid.Common.Utils;
using Lucy.Droid.Common.Views.Custom;

namespace Lucy.Droid.Common.Services
{
    public class AndroidDialogService : DialogServiceBase
    {
        /// <summary>
        /// The last shown toast, with its message and its start time in Unix milliseconds;
        /// CancelToast resets all three together.
        /// </summary>
        private Toast _currentToast;
        private string _toastMessage;
        private long _toastStartTime;

        public AndroidDialogService(ILocalizationService localizationService) : base(localizationService)
        {
        }

        /// <summary>
        /// After this, the next ShowToast always displays, even with the same message as before.
        /// </summary>
        public void CancelToast()
        {
            _currentToast?.Cancel();
            _currentToast = null;
            _toastMessage = null;
            _toastStartTime = 0;
        }

        public override void ShowBanner(string message, BannerIconType iconType, ShowDuration duration)
        {
            // No fallback is passed, so the banner is simply dropped when no live activity exists.
            ShowInMainThread(activity =>
            {
                var banner = new Banner(activity, duration) { Text = message, IconType = iconType };
                banner.Show();
            });
        }

        public override Task<DialogResult> ShowGenericAlert(string title, string description, string primaryButtonTitle, string primaryButtonSubtitle = null, string secondaryButtonTitle = null, string secondaryButtonSubtitle = null, bool closeButtonVisible = false, string additionalInfo = null, bool isPrimaryDestructive = false, bool isSecondaryDestructive = false)
        {
            // Completed by the first button callback that fires, or with CloseButton when no
            // activity is available or no dialog is built.
            var tcs = new TaskCompletionSource<DialogResult>();
            ShowInMainThread(activity =>
            {
                var dialog = CreateCustomDialog(activity, title, description, primaryButtonTitle, primaryButtonSubtitle, secondaryButtonTitle, secondaryButtonSubtitle, closeButtonVisible, additionalInfo, isPrimaryDestructive, isSecondaryDestructive);

                // Without a dialog, the awaiting caller still gets CloseButton instead of waiting
                // forever.
                if (dialog == null)
                {
                    tcs.SetResult(DialogResult.CloseButton);
                    return;
                }

                dialog.PrimaryButtonAction = () => { tcs.SetResult(DialogResult.PrimaryButton); };
                dialog.SecondaryButtonAction = () => { tcs.SetResult(DialogResult.SecondaryButton); };
                dialog.CloseAction = () => { tcs.SetResult(DialogResult.CloseButton); };
                dialog.Show();
            }, () => tcs.SetResult(DialogResult.CloseButton));
            // Because of the fallback passed above, the task completes with CloseButton when no
            // activity is on screen.
            return tcs.Task;
        }

        protected override void ShowBlockingAlert(string title, string description, string buttonTitle, Action action)
        {
            ShowInMainThread(activity =>
            {
                // The dialog is already non-cancelable from CreateCustomDialog, and Dismissible is
                // also turned off here. No fallback is given, so the action never runs when no
                // activity exists.
                var dialog = CreateCustomDialog(activity, title, description, buttonTitle);
                dialog.PrimaryButtonAction = action;
                dialog.Dismissible = false;
                dialog.Show();
            });
        }

        protected override Task<DialogResult> ShowHomeInfoModal(TransmitterStatus status, string title, string subtitle, string primaryButtonTitle, bool isBatteryFlat = false, bool isSomeUrineOverdue = false)
        {
            var tcs = new TaskCompletionSource<DialogResult>();
            ShowInMainThread(activity =>
            {
                // This modal can be closed with the back button but not by touching outside it,
                // and ActivityHelper sets its size. Its primary button gets a null listener; the
                // result comes from the three action callbacks instead.
                var dialog = new StatusInfoAlertDialog(activity, Resource.Style.ThemeDialogFragment);
                dialog.SetCanceledOnTouchOutside(false);
                dialog.SetCancelable(true);
                // Create runs before the properties below are set, so the dialog's content is
                // built up front.
                dialog.Create();
                dialog.Window.SetBackgroundDrawableResource(Resource.Color.transparent);
                dialog.Window.SetLayout(ActivityHelper.InfoDialogWidthPixels(activity), ActivityHelper.InfoDialogHeightPixels(activity));

                dialog.Title = title;
                dialog.Description = subtitle;

                if (!string.IsNullOrEmpty(primaryButtonTitle))
                {
                    // Titles are upper-cased with the invariant culture so the result does not
                    // depend on the device locale.
                    dialog.SetPositiveButton(primaryButtonTitle.ToUpperInvariant(), null);
                }
                
                dialog.IsSomeUrineOverdue = isSomeUrineOverdue;
                dialog.IsBatteryFlat = isBatteryFlat;
                dialog.StatusImageType = status;
                dialog.CloseResult = DialogResult.CloseButton;

                dialog.PrimaryButtonAction = () =>
                {
                    tcs.SetResult(DialogResult.PrimaryButton);
                };
                dialog.SecondaryButtonAction = () =>
                {
                    tcs.SetResult(DialogResult.SecondaryButton);
                };
                dialog.CloseAction = () =>
                {
                    tcs.SetResult(DialogResult.CloseButton);
                };
                dialog.Show();

            }, () => tcs.SetResult(DialogResult.CloseButton));
            return tcs.Task;
        }

        protected override void ShowSnackbar(string message, string buttonText, Action action)
        {
            ShowInMainThread(activity =>
            {
                // Anchors to the snackbar_content frame if the current layout has one, otherwise
                // to the window's decor view.
                var contentRoot = activity.Window.DecorView.FindViewById<FrameLayout>(Resource.Id.snackbar_content) ?? activity.Window.DecorView;

                var snack = Snackbar
                    .Make(contentRoot, message, BaseTransientBottomBar.LengthLong)
                    .SetAction(buttonText, v => action());
                
                // Restyles the Material snackbar's own message view as all caps in the
                // primary_light color.
                var textView = snack.View.FindViewById<TextView>(Resource.Id.snackbar_text);
                textView.SetAllCaps(true);
                textView.SetTextColor(Application.Context.Resources.GetColor(Resource.Color.primary_light, null));
                snack.Show();
            });
        }

        /// <summary>
        /// Returns true only when the Agree button is pressed; the close button, the secondary
        /// button, or no activity all give false.
        /// </summary>
        protected override async Task<bool> ShowTermsAndPrivacyDialog(string title, string description, bool buttonHidden = false)
        {
            var tcs = new TaskCompletionSource<DialogResult>();
            ShowInMainThread(activity =>
            {
                // With buttonHidden a null primary title leaves only the close button, so the
                // dialog can then only yield false; the description uses the smaller dialog text
                // size.
                var dialog = CreateCustomDialog(
                    activity,
                    title,
                    description,
                    buttonHidden ? null : Localization.Agree,
                    null,
                    null,
                    null,
                    true,
                    null, 
                    false, 
                    false, 
                    (int) activity.Resources.GetDimension(Resource.Dimension.dialog_text_small_size));
                // Resized to the custom dialog dimensions after creation.
                dialog.Window?.SetLayout(ActivityHelper.CustomDialogWidthPixels(activity), ActivityHelper.CustomDialogHeightPixels(activity));
                dialog.PrimaryButtonAction = () => { tcs.SetResult(DialogResult.PrimaryButton); };
                dialog.SecondaryButtonAction = () => { tcs.SetResult(DialogResult.SecondaryButton); };
                dialog.CloseAction = () => { tcs.SetResult(DialogResult.CloseButton); };
                dialog.Show();
            }, () => tcs.SetResult(DialogResult.CloseButton));
            
            var dialogResult = await tcs.Task;
            return dialogResult == DialogResult.PrimaryButton;
        }

        protected override void ShowToast(string message)
        {
            ShowInMainThread(activity =>
            {
                // Skips a toast whose message matches the one shown less than 2000 ms ago. For
                // example, the same text requested 1500 ms later is ignored, while at 2500 ms it
                // replaces the old toast. A start time of 0 after CancelToast makes the difference
                // large, so the toast shows.
                var diff = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - _toastStartTime;
                if (_currentToast != null && message == _toastMessage && diff < 2000)
                {
                    return;
                }

                // Cancels any earlier toast so only one is on screen at a time.
                _currentToast?.Cancel();
                _currentToast = Toast.MakeText(activity, message, ToastLength.Short);
                _toastMessage = message;
                _toastStartTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                _currentToast.Show();
            });
        }

        /// <summary>
        /// Reads the top activity on the calling thread. A null or destroyed activity runs
        /// noActivity right away on that thread; otherwise task is queued on the main thread with
        /// that activity.
        /// </summary>
        private static void ShowInMainThread(Action<Activity> task, Action noActivity = null)
        {
            var activity = MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

            if (activity == null || activity.IsDestroyed)
            {
                noActivity?.Invoke();
                return;
            }

            MainThread.BeginInvokeOnMainThread(() => { task(activity); });
        }

        /// <summary>
        /// Builds an unshown, non-cancelable CustomDialog with a transparent window background, or
        /// returns null for a null activity. Buttons are added only for non-empty titles, and
        /// subtitles are upper-cased when present. A descriptionSize of zero or less keeps the
        /// default text size.
        /// </summary>
        private CustomDialog CreateCustomDialog(Activity activity, string title, string description, string primaryButtonTitle = null, string primaryButtonSubtitle = null, string secondaryButtonTitle = null, string secondaryButtonSubtitle = null, bool closeButtonVisible = false, string additionalInfo = null, bool isPrimaryDestructive = false, bool isSecondaryDestructive = false, int descriptionSize = 0)
        {
            if (activity == null)
            {
                return null;
            }

            var dialog = new CustomDialog(activity);
            dialog.Create();
            dialog.Title = title;
            dialog.Description = DescriptionFormat(description, additionalInfo);

            if (!string.IsNullOrEmpty(primaryButtonTitle))
            {
                dialog.SetPositiveButton(primaryButtonTitle.ToUpperInvariant(), primaryButtonSubtitle?.ToUpperInvariant(), isPrimaryDestructive);
            }

            if (!string.IsNullOrEmpty(secondaryButtonTitle))
            {
                dialog.SetNegativeButton(secondaryButtonTitle.ToUpperInvariant(), secondaryButtonSubtitle?.ToUpperInvariant(), isSecondaryDestructive);
            }

            if (closeButtonVisible)
            {
                dialog.SetCloseButton();
            }

            dialog.SetCancelable(false);
            if (descriptionSize > 0)
            {
                dialog.DescriptionTextSize = descriptionSize;
            }

            dialog.Window.SetBackgroundDrawableResource(Resource.Color.transparent);
            return dialog;
        }

        /// <summary>
        /// Appends additionalInfo in bold after two HTML line breaks; for example "Done" and "Code
        /// 4" give "Done &lt;br /&gt;&lt;br /&gt;&lt;b&gt;Code 4&lt;/b&gt;".
        /// </summary>
        private string DescriptionFormat(string description, string additionalInfo = null)
        {
            if (additionalInfo != null)
            {
                return description + " <br /><br /><b>" + additionalInfo + "</b>";
            }
            return description;
        }
    }
}
