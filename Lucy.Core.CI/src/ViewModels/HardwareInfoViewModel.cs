/*
 * Screen for the user's transmitter and gateway hardware, reading and writing the codes kept in
 * the shared LucyContext. On each appearance it fetches the transmitter status, stores the gateway
 * code, checksummed transmitter code and product flag in the context, and re-announces every bound
 * property; it also listens to TransmitterCodeUpdated until the view is destroyed. Labels and
 * description switch on whether a transmitter code is present: the primary command opens the code
 * entry screen, the secondary one either confirms and disconnects or shows learn-more content.
 */
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Lucy.Core.CI.Messages;
using Lucy.Core.CI.Services.LucyApi;
using Lucy.Core.CI.Utilities;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.Misc;
using Lucy.Core.Common.ViewModels;
using Lucy.Core.Common.ViewModels.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Localization = Lucy.Core.Common.Services.Localization.Localization;

namespace Lucy.Core.CI.ViewModels
{
    public class HardwareInfoViewModel : BaseViewModel
    {
        private readonly LucyContext _lucyContext;
        private readonly ITransmitterService _transmitterService;
        private readonly IMvxMessenger _messenger;
        private readonly ILearnMoreService _learnMoreService;

        public HardwareInfoViewModel(ILocalizationService localizationService, 
            LucyContext lucyContext,
            ITransmitterService transmitterService,
            IMvxMessenger messenger,
            ILearnMoreService learnMoreService)
        {
            Localization = localizationService.Localized.HardwareInfo;
            _lucyContext = lucyContext;
            _transmitterService = transmitterService;
            _messenger = messenger;
            _learnMoreService = learnMoreService;

            // Removed again in ViewDestroy; until then the context holds a reference to this
            // instance through the handler.
            _lucyContext.TransmitterCodeUpdated += OnTransmitterCodeUpdated;

            PrimaryCommand = new MvxAsyncCommand(OnPrimary);
            SecondaryCommand = new MvxAsyncCommand(OnSecondary);
            BackCommand = new MvxAsyncCommand(OnBack);
        }

        public Localization.HardwareInfo Localization { get; }

        public MvxAsyncCommand PrimaryCommand { get; }

        public MvxAsyncCommand SecondaryCommand { get; }

        public MvxAsyncCommand BackCommand { get; }
        
        public bool ChangeIndicatorAvailable => _lucyContext.ChangeIndicatorAvailable;

        public string TransmitterCode => _lucyContext.TransmitterCode;
        
        public string GatewayCode => _lucyContext.GatewayCode;
        
        /// <summary>
        /// These labels all depend on ChangeIndicatorAvailable, so they must be re-announced
        /// whenever the transmitter code changes.
        /// </summary>
        public string PrimaryButtonText => ChangeIndicatorAvailable ? Localization.Replace : Localization.Connect;
        
        public string SecondaryButtonText => ChangeIndicatorAvailable ? Localization.Disconnect : Localization.LearnMore;
        
        public string DescriptionText => ChangeIndicatorAvailable ? Localization.Description : Localization.NotConnectedDescription;
        
        /// <summary>
        /// Being async void, the fetch is not awaited by whoever calls ViewAppearing, and its
        /// exceptions do not reach that caller.
        /// </summary>
        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            
            await RetrieveHardwareAsync();
        }
        
        public override void ViewDestroy(bool viewFinishing = true)
        {
            _lucyContext.TransmitterCodeUpdated -= OnTransmitterCodeUpdated;

            base.ViewDestroy(viewFinishing);
        }
        
        private void OnTransmitterCodeUpdated(object sender, System.EventArgs e)
        {
            RaiseAllPropertiesChanged();
        }

        private async Task OnPrimary()
        {
            // Checked before navigating, so an offline user gets a toast instead of the code
            // screen.
            if (!NetworkConnectivityService.IsReachable)
            {
                DialogService.ShowNetworkProblemsToast();
                return;
            }

            // The bool parameter is ChangeIndicatorAvailable, the same flag that picks the Replace
            // or Connect label.
            await NavigationService.Navigate<Transmitter.TransmitterCodeViewModel, bool>(ChangeIndicatorAvailable);
        }

        private async Task OnSecondary()
        {
            if (ChangeIndicatorAvailable)
            {
                var title = Localization.DisconnectDialogTitle;
                var message = Localization.DisconnectDialogDescription;
                var rightButtonText = Localization.DisconnectDialogButton;
                var result = await DialogService.ShowAlert(title, message, rightButtonText, true);

                // The disconnect runs only when the alert returns true.
                if (result)
                {
                    await DisconnectTransmitter();
                }
            }
            else
            {
                await _learnMoreService.ShowLearnMore();
            }
        }

        private Task OnBack()
        {
            return NavigationService.Close(this);
        }
        
        private async Task DisconnectTransmitter()
        {
            // The service call runs on a thread-pool thread; HandleRequestAsync awaits the task
            // and its bool decides whether local state is cleared.
            var request =
                Task.Run(() => _transmitterService.DisconnectTransmitterAsync());

            var successful = await HandleRequestAsync(request);
            
            if (successful)
            {
                // Tracked before the code is cleared, so the event still carries the disconnected
                // transmitter's code.
                AnalyticsHelper.TrackEvent(
                    "Transmitter disconnected",
                    ("TransmitterCode", _lucyContext.TransmitterCode));

                // Clearing the code raises TransmitterCodeUpdated, which re-announces this
                // screen's properties through OnTransmitterCodeUpdated; the published message
                // reaches other subscribers of the messenger.
                _lucyContext.TransmitterCode = null;
                _messenger.Publish(new TransmitterUpdatedMessage(this));
            }
        }
        
        private async Task RetrieveHardwareAsync()
        {
           IsLoading = true;

            var transmitterStatusResult = await _transmitterService.GetStatusAsync();
            // On failure the context keeps its previous codes, yet the properties below are still
            // re-announced.
            if (transmitterStatusResult.IsSuccessful)
            {
                _lucyContext.GatewayCode = transmitterStatusResult.Value?.GatewayProductCode;
                // A successful result with a null Value sets the gateway code to null, passes null
                // to the checksum helper and marks no product selected.
                _lucyContext.TransmitterCode = TransmitterCodeHelper.GetTransmitterCodeWithChecksum(transmitterStatusResult.Value?.TransmitterProductCode);
                _lucyContext.HasSelectedProduct = transmitterStatusResult.Value?.HasProduct ?? false;
            }

            await RaisePropertyChanged(nameof(ChangeIndicatorAvailable));
            await RaisePropertyChanged(nameof(TransmitterCode));
            await RaisePropertyChanged(nameof(GatewayCode));
            await RaisePropertyChanged(nameof(PrimaryButtonText));
            await RaisePropertyChanged(nameof(SecondaryButtonText));
            await RaisePropertyChanged(nameof(DescriptionText));

            // Loading is cleared before the error is handled with an alert, and the error is
            // passed along even when the request succeeded.
            IsLoading = false;
            
            await HandleRequestError(transmitterStatusResult.Error, ErrorAction.Alert);
        }
    }
}
