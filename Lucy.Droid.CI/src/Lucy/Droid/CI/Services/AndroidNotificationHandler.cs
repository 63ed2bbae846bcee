/*
 * Turns each incoming remote notification into either an in-app banner or a system notification,
 * depending on whether the app is in the foreground. HandleRemoteNotification logs the payload and
 * lets the base handler process it when the app is in the foreground. It then maps the
 * notification type to a banner icon, a text and sometimes a fixed notification id, and
 * ShowNotification does the actual display. The fixed ids let later hardware-state notifications
 * remove system notifications that were posted for related types.
 */
using System;
using Android.Content;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services.Dialogs;
using Lucy.Core.Common.Services.Notifications;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Braritra.Shared.Logging;
using Xamarin.Essentials;
using Braritra.Shared.Notifications;

namespace Lucy.Droid.CI.Services
{
    public class AndroidNotificationHandler : NotificationHandlerBase
    {
        private readonly ILogService _logService;
        private readonly IAndroidLocalNotificationService _localNotificationService;
        /// <summary>
        /// Fixed ids group related notification types, so one RemoveNotification call clears
        /// whichever of them is showing.
        /// </summary>
        private const int HardwareConnectionNotificationId = 1001;
        private const int ChangingDiaperNotificationId = 1002;
        private const int StripDetachedFromTransmitterNotificationId = 1003;
        private const int SomeUrineOverdueNotificationId = 1004;

        public AndroidNotificationHandler(IMvxMessenger messenger, ILogService logService, IAndroidLocalNotificationService localNotificationService)
            : base(messenger)
        {
            _logService = logService;
            _localNotificationService = localNotificationService;
        }

        public void HandleRemoteNotification(AndroidNotificationPayload<NotificationType> notificationPayload,
            Context context)
        {
            try
            {
                _logService.Info($"Received {notificationPayload.Type} notification");
                _logService.Debug($"Notification payload:\n{notificationPayload}");

                // The base class processes the notification only when the context is non-null and
                // the app is in the foreground; the display switch below runs in either case.
                if (context != null && ActivityHelper.IsAppInForeground(context))
                {
                    ProcessRemoteNotification(notificationPayload.Type);
                }

                switch (notificationPayload.Type)
                {
                    case NotificationType.InvalidBladderTest:
                        ShowNotification(BannerIconType.Warning, notificationPayload.Title, notificationPayload, context);
                        break;
                    case NotificationType.InvalidBladderTestUrine:
                        ShowNotification(BannerIconType.Error, notificationPayload.Title, notificationPayload, context);
                        break;
                    // Phase and strip-attempt failures show the payload's message in the banner
                    // rather than its title.
                    case NotificationType.InvalidBladderTestUrineWarmingPhase:
                    case NotificationType.InvalidBladderTestUrineCalibrationPhase:
                    case NotificationType.InvalidBladderTestUrineTestPhase:
                    case NotificationType.InvalidBladderTestUrineNaturalCoolingPhase:
                    case NotificationType.InvalidBladderTestStrip_Strip_Damaged_Test_Attempt:
                    case NotificationType.InvalidBladderTestStrip_RestTime_Test_Attempt:
                    case NotificationType.InvalidBladderTestStrip_Debris_Test_Attempt:
                    case NotificationType.InvalidBladderTestStrip_Temperature_Test_Attempt:
                        ShowNotification(BannerIconType.Info, notificationPayload.Message, notificationPayload, context);
                        break;
                    // All four overdue types share the changing-diaper id, so a foreground banner
                    // or a later PreexistingValidHardware notification removes whichever of them
                    // was posted.
                    case NotificationType.HardwareOverdue:
                    case NotificationType.StripOverdue:
                    case NotificationType.SomeUrineOverdue:
                    case NotificationType.UrineOverdue:
                        ShowNotification(BannerIconType.ChangeDiaper, notificationPayload.Title, notificationPayload, context, ChangingDiaperNotificationId);
                        break;
                    case NotificationType.HardwareConnection:
                        ShowNotification(BannerIconType.BluetoothConnected, notificationPayload.Title,
                            notificationPayload, context, HardwareConnectionNotificationId);
                        break;
                    case NotificationType.StripDetachedFromTransmitter:
                        ShowNotification(BannerIconType.BluetoothConnected, notificationPayload.Title,
                            notificationPayload, context, StripDetachedFromTransmitterNotificationId);
                        break;
                    // Invalid hardware clears the connection and detached-strip notifications but
                    // leaves overdue ones; the valid case below also clears the changing-diaper
                    // notification. Neither case shows anything.
                    case NotificationType.PreexistingInvalidHardware:
                        if (context != null)
                        {
                            _localNotificationService.RemoveNotification(context, HardwareConnectionNotificationId);
                            _localNotificationService.RemoveNotification(context, StripDetachedFromTransmitterNotificationId);
                        }
                        break;
                    case NotificationType.PreexistingValidHardware:
                        if (context != null)
                        {
                            _localNotificationService.RemoveNotification(context, ChangingDiaperNotificationId);
                            _localNotificationService.RemoveNotification(context, HardwareConnectionNotificationId);
                            _localNotificationService.RemoveNotification(context, StripDetachedFromTransmitterNotificationId);
                        }
                        break;
                }
            }
            catch (ArgumentNullException exception)
            {
                // Only ArgumentNullException is caught and logged here; any other exception
                // propagates out of this method.
                _logService.Error(exception, "HandleRemoteNotification failed");
            }
        }

        /// <summary>
        /// In the foreground, the banner replaces any system notification with the given id. In the
        /// background, the payload's title and message are posted as a system notification with
        /// that id, and the default -1 marks types that have no fixed id.
        /// </summary>
        private void ShowNotification(
            BannerIconType inAppIconType,
            string inAppMessage,
            AndroidNotificationPayload<NotificationType> notificationPayload,
            Context context,
            int notificationId = -1)
        {
            if (ActivityHelper.IsAppInForeground(context))
            {
                if (notificationId >= 0)
                {
                    _localNotificationService.RemoveNotification(context, notificationId);
                }
                // The banner is queued onto the main thread, where Android UI work must run. It
                // uses the in-app icon and text, not the payload's.
                MainThread.BeginInvokeOnMainThread(() => Mvx.IoCProvider.Resolve<IDialogService>().ShowBanner(
                    inAppMessage,
                    inAppIconType,
                    ShowDuration.Long));
            }
            else
            {
                _localNotificationService.ShowNotification(context, notificationPayload.Title, notificationPayload.Message, notificationId);
            }
        }
    }
}
