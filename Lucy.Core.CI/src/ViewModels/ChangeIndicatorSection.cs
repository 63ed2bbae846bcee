/*
 * View model for the home-screen section showing the change indicator's current diaper status.
 * UpdateTransmitterStatus takes a StatusResult and derives from it, in order, the status, the
 * flat-battery flag, the some-urine overdue flag and the last-update text; ResetCurrentState
 * clears the same state as if no result had arrived. Changing the status raises notifications for
 * the status text and the setup button. Selecting the section opens a status dialog,
 * troubleshooting, battery setup or a connectivity test depending on the status.
 */
using System;
using System.Threading.Tasks;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services;
using Lucy.Core.Common.Services.Dialogs;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Utilities;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Localization = Lucy.Core.Common.Services.Localization.Localization;

namespace Lucy.Core.CI.ViewModels
{
    public class ChangeIndicatorSection : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Hours a SomeUrine status may last before it is flagged as overdue.
        /// </summary>
        private const int SomeUrineResponseTargetHours = 8;
        
        private readonly IMvxNavigationService _navigationService;
        private readonly IDialogService _dialogService;
        private readonly ITroubleshootNavigationService _troubleshootNavigationService;
        private TransmitterStatus? _currentTransmitterStatus;
        private bool _isBatteryFlat;
        private bool _isSomeUrineOverdue;
        private string _lastUpdateDate;

        public ChangeIndicatorSection(ILocalizationService localizationService,
            IMvxNavigationService navigationService,
            IDialogService dialogService,
            ITroubleshootNavigationService troubleshootNavigationService)
        {
            _navigationService = navigationService;
            _dialogService = dialogService;
            _troubleshootNavigationService = troubleshootNavigationService;
            Localization = localizationService.Localized.ChangeIndicator;
            OnSelectedCommand = new MvxAsyncCommand(OnMoreInformation);
        }

        public Localization.ChangeIndicator Localization { get; }

        public TransmitterStatus? CurrentTransmitterStatus
        {
            get => _currentTransmitterStatus;
            set
            {
                // SetProperty returns false when the value is unchanged, so the derived
                // notifications and button state are skipped.
                if (!SetProperty(ref _currentTransmitterStatus, value))
                {
                    return;
                }

                RaisePropertyChanged(nameof(CurrentDiaperStatusText));

                SetNotRegisteredProperties();
            }
        }

        public bool IsBatteryFlat
        {
            get => _isBatteryFlat;
            set => SetProperty(ref _isBatteryFlat, value);
        }
        
        public bool IsSomeUrineOverdue
        {
            get => _isSomeUrineOverdue;
            set => SetProperty(ref _isSomeUrineOverdue, value);
        }
        
        public string SetupButtonText { get; private set; }
        
        /// <summary>
        /// The setup button is offered only for Paused and ActivationError.
        /// </summary>
        public bool SetupButtonVisible => CurrentTransmitterStatus == TransmitterStatus.Paused || CurrentTransmitterStatus == TransmitterStatus.ActivationError;
        /// <summary>
        /// A null status means no result was received and is shown as no internet connection;
        /// FirstDry shares the no-data text and both poor-data states share one text. Unlisted
        /// values give null.
        /// </summary>
        public string CurrentDiaperStatusText =>
            CurrentTransmitterStatus switch
            {
                TransmitterStatus.Dry => Localization.StatusDry,
                TransmitterStatus.SomeUrine => Localization.StatusSomeUrine,
                TransmitterStatus.Wet => Localization.StatusWet,
                TransmitterStatus.NoData => Localization.StatusNoData,
                TransmitterStatus.PoorDataDry => Localization.StatusPoorData,
                TransmitterStatus.FirstDry => Localization.StatusNoData,
                TransmitterStatus.PoorDataSomeUrine => Localization.StatusPoorData,
                TransmitterStatus.Paused => Localization.StatusSetupPaused,
                TransmitterStatus.ActivationError => Localization.StatusActivationError,
                null => Localization.NoInternetConnection,
                _ => null
            };

        public string LastUpdateDate
        {
            get => _lastUpdateDate;
            set => SetProperty(ref _lastUpdateDate, value);
        }

        public MvxAsyncCommand OnSelectedCommand { get; }

        public void UpdateTransmitterStatus(StatusResult result)
        {
            // Status must be set first: UpdateBatteryLevel and SetLastUpdateText read
            // CurrentTransmitterStatus, so calling them earlier would use the previous status. A
            // null result yields a null status, a battery that is not flat and a dash.
            CurrentTransmitterStatus = result?.Status;
            UpdateBatteryLevel(result?.IsBatteryFlat ?? false);
            UpdateSomeUrineOverdueIndicator(result);
            SetLastUpdateText(result);
        }

        public void ResetCurrentState()
        {
            CurrentTransmitterStatus = null;
            UpdateBatteryLevel(false);
            SetLastUpdateText(null);
            UpdateSomeUrineOverdueIndicator(null);
        }

        /// <summary>
        /// Dry shows the time the status was last received; other statuses, or Dry without a
        /// received time, show the status change time inside the StatusSince text; with neither
        /// time, a dash. Times are converted to local time before formatting.
        /// </summary>
        internal void SetLastUpdateText(StatusResult result)
        {
            if (result?.StatusLastReceivedDateTime != null)
            {
                var statusLastReceivedDateTime = result.StatusLastReceivedDateTime.Value;
                
                if (CurrentTransmitterStatus == TransmitterStatus.Dry)
                {
                    LastUpdateDate = LucyFormat.Compose(LucyFormat.DateTime, statusLastReceivedDateTime.ToLocalTime());
                    return;
                }
            }

            if (result?.StatusChangedDateTime != null)
            {
                var statusChangedDateTime = result.StatusChangedDateTime.Value;
                LastUpdateDate = string.Format(Localization.StatusSince,
                    LucyFormat.Compose(LucyFormat.DateTime, statusChangedDateTime.ToLocalTime()));
                return;
            }

            LastUpdateDate = " - ";
        }

        private void UpdateBatteryLevel(bool isFlat)
        {
            // The battery warning applies only to the three live statuses; for no-data, poor-data,
            // paused or error states it stays false even if the result reports a flat battery.
            var showBatteryFlat =
                CurrentTransmitterStatus == TransmitterStatus.Dry ||
                CurrentTransmitterStatus == TransmitterStatus.SomeUrine ||
                CurrentTransmitterStatus == TransmitterStatus.Wet;

            IsBatteryFlat = showBatteryFlat && isFlat;
        }

        private async Task OnMoreInformation()
        {
            // Null becomes NoData for the dialogs, but the switch below tests the raw status, so a
            // null status matches no case and the command does nothing.
            var currentStatus = CurrentTransmitterStatus ?? TransmitterStatus.NoData;

            switch (CurrentTransmitterStatus)
            {
                case TransmitterStatus.Dry:
                case TransmitterStatus.SomeUrine:
                case TransmitterStatus.Wet:
                {
                    // The dialog's primary button leads to the battery screen, passing true as its
                    // parameter.
                    var result = await _dialogService.ShowHomeInfoModal(Localization, currentStatus, IsBatteryFlat, IsSomeUrineOverdue);

                    if (result == DialogResult.PrimaryButton)
                    {
                        await _navigationService.Navigate<Transmitter.InsertBatteryViewModel, bool>(true);
                    }
                }
                break;
                case TransmitterStatus.PoorDataSomeUrine:
                case TransmitterStatus.PoorDataDry:
                case TransmitterStatus.FirstDry:
                case TransmitterStatus.NoData:
                {
                    // For these uncertain states the overdue flag is always passed as false.
                    var result = await _dialogService.ShowHomeInfoModal(Localization, currentStatus, IsBatteryFlat, false);

                    if (result == DialogResult.PrimaryButton)
                    {
                        await _troubleshootNavigationService.NavigateToTroubleshoot();
                    }
                }
                break;
                case TransmitterStatus.Paused:
                {
                    await _navigationService.Navigate<Transmitter.InsertBatteryViewModel>();
                }
                break;
                case TransmitterStatus.ActivationError:
                {
                    await _navigationService.Navigate<Transmitter.TestConnectivity.TestConnectivityViewModel>();
                }
                break;
            }
        }

        /// <summary>
        /// SetupButtonText has a private auto setter and SetupButtonVisible is computed, so both
        /// are announced by hand here.
        /// </summary>
        private void SetNotRegisteredProperties()
        {
            switch (CurrentTransmitterStatus)
            {
                case TransmitterStatus.Paused:
                    SetupButtonText = Localization.ContinueSetup;
                    break;
                case TransmitterStatus.ActivationError:
                    SetupButtonText = Localization.Troubleshoot;
                    break;
                default:
                    SetupButtonText = null;
                    break;
            }
            
            RaisePropertyChanged(nameof(SetupButtonText));
            RaisePropertyChanged(nameof(SetupButtonVisible));
        }
        
        private void UpdateSomeUrineOverdueIndicator(StatusResult result)
        {
            // Cleared first so that every early return leaves the flag false.
            IsSomeUrineOverdue = false;

            if (result == null)
            {
                return;
            }

            if (result.Status != TransmitterStatus.SomeUrine)
            {
                return;
            }

            if (!result.StatusChangedDateTime.HasValue)
            {
                return;
            }

            // Subtracts from UtcNow, so StatusChangedDateTime is taken as UTC. Example: a change 9
            // hours ago gives 9h > 8h and the flag is set; exactly 8 hours is not overdue.
            var elapsed = DateTime.UtcNow.Subtract(result.StatusChangedDateTime.Value);
            IsSomeUrineOverdue = elapsed > TimeSpan.FromHours(SomeUrineResponseTargetHours);
        }
    }
}
