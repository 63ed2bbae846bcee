/*
 * Final connectivity check of the transmitter setup. The user picks which of three light states
 * the device shows, then Next asks the transmitter service whether it is connected. A successful
 * test marks the flow complete in LucyContext and opens TransmitterConnectedViewModel. A failed
 * test shows a dialog chosen by the selected light and routes to troubleshooting, to the root, or
 * to AddProductViewModel. Both outcomes publish TransmitterUpdatedMessage through the messenger.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Braritra.Shared.Rest.Models;
using Lucy.Core.CI.Messages;
using Lucy.Core.CI.Services.LucyApi;
using Lucy.Core.Common.Services;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.Dialogs;
using Lucy.Core.Common.ViewModels;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Common.Utilities;
using MvvmCross.Plugin.Messenger;

namespace Lucy.Core.CI.ViewModels.Transmitter.TestConnectivity
{
    public class TestConnectivityViewModel : HardwareSetupBaseViewModel<Localization.TestConnectivity>
    {
        private readonly ITransmitterService _transmitterService;
        private readonly ITroubleshootNavigationService _troubleshootNavigationService;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Shared flow state: CiFlowCompleted is written here, and the setup flags are read when a
        /// test fails.
        /// </summary>
        private readonly LucyContext _lucyContext;

        private IList<TestLight> _testLights;
        private string _buttonTitle;
        private TestLight _testLightSelected;
        public TestConnectivityViewModel(
            ITransmitterService transmitterService,
            ITroubleshootNavigationService troubleshootNavigationService,
            IMvxMessenger messenger, 
            LucyContext lucyContext
        ) : base(VideoUrls.TestConnectivity)
        {
            _transmitterService = transmitterService;
            _troubleshootNavigationService = troubleshootNavigationService;
            _messenger = messenger;
            _lucyContext = lucyContext;
            Localization = LocalizationService.Localized.TestConnectivity;
        }
        
        /// <summary>
        /// Next stays disabled until a light is chosen; CheckTestConnection and
        /// TestFailedActionAsync read TestLightSelected without a null check.
        /// </summary>
        protected override bool CanGoNext => TestLightSelected != null;
        
        public override async Task Initialize()
        {
            await base.Initialize();

            // Starts with the default title; the TestLightSelected setter swaps it on each
            // selection.
            ButtonTitle = Localization.ButtonTitle;
            // Three fixed choices in this order; the view binds to TestLights.
            TestLights = new[]
            {
                new TestLight(TestLightType.SteadyLight, Localization.SteadyLightText), 
                new TestLight(TestLightType.BlinkingLight, Localization.BlinkingLightText),
                new TestLight(TestLightType.NoLight, Localization.NoLightText)
            };
        }
        
        public IList<TestLight> TestLights
        {
            get => _testLights;
            set => SetProperty(ref _testLights, value);
        }

        public string ButtonTitle
        {
            get => _buttonTitle;
            set => SetProperty(ref _buttonTitle, value);
        }

        protected override async Task OnNext()
        {
            await CheckTestConnection();
        }

        /// <summary>
        /// The response is captured by the lambda and read only after HandleRequestAsync reports
        /// success. A request error shows a toast and leaves the user on this screen.
        /// </summary>
        private async Task CheckTestConnection()
        {
            ResponseData<bool> connected = null;
            Task<ResponseData<bool>> request = Task.Run(async () => connected = await _transmitterService.TestConnectionAsync());
            if (!await HandleRequestAsync(request, ErrorAction.Toast)) 
                return;

            // A false Value is a normal outcome handled by TestFailedActionAsync, not a request
            // error.
            if (connected.Value)
            {
                AnalyticsHelper.TrackEvent("Transmitter connection success", ("LightStatus", TestLightSelected.TestLightType.ToString()));
                _messenger.Publish(new TransmitterUpdatedMessage(this));
                // Read back through TransmitterFlowProgress.TransmitterConnected.
                _lucyContext.CiFlowCompleted = true;
                await NavigationService.Navigate<TransmitterConnectedViewModel>();
            }
            else
            {
                // Published on failure as well, so listeners are notified whatever the result.
                _messenger.Publish(new TransmitterUpdatedMessage(this));
                await TestFailedActionAsync();
            }
        }

        private async Task TestFailedActionAsync()
        {
            AnalyticsHelper.TrackEvent("Transmitter connection failed", ("LightStatus", TestLightSelected.TestLightType.ToString()));
            // Only SteadyLight counts as a plain connection failure; BlinkingLight and NoLight are
            // treated as a transmitter error. For example, NoLight leads to
            // ShowTransmitterErrorDialog, and its primary button then opens the change indicator
            // troubleshooting.
            var connectionFailed = TestLightSelected.TestLightType == TestLightType.SteadyLight;
            // Both dialogs share the same buttons: Troubleshoot as primary and set up later as
            // secondary.
            var result = connectionFailed ? await ShowConnectionFailedDialog() : await ShowTransmitterErrorDialog();
            // Any result other than the two buttons does nothing and leaves the user on this
            // screen.
            switch (result)
            {
                case DialogResult.PrimaryButton:
                    if (connectionFailed)
                    {
                        await _troubleshootNavigationService.NavigateToConnectionErrorsTroubleshoot();
                    }
                    else
                    {
                        await _troubleshootNavigationService.NavigateToChangeIndicatorTroubleshoot();
                    }
                    break;
                case DialogResult.SecondaryButton:
                    // Returns to the root unless a change indicator is being set up and no product
                    // has been chosen yet. In that case the user continues to AddProductViewModel,
                    // the same condition TransmitterConnectedViewModel.OnPrimaryAsync uses.
                    if (!_lucyContext.IsSettingUpChangeIndicator || _lucyContext.HasSelectedProduct)
                    {
                        await NavigationService.PopToRoot();
                        return;
                    }

                    await NavigationService.Navigate<AddProductViewModel>();
                    break;
            }
        }

        /// <summary>
        /// Same dialog call as ShowTransmitterErrorDialog, with the connection-failed title and
        /// description.
        /// </summary>
        private async Task<DialogResult> ShowConnectionFailedDialog()
        {
            return await DialogService.ShowTransmitterConnectionFailedDialog(
                Localization.ConnectionFailedDialogTitle,
                Localization.ConnectionFailedDialogDescription,
                Localization.TroubleshootDialogButton,
                Localization.SetupLaterDialogButton);
        }
 
        private async Task<DialogResult> ShowTransmitterErrorDialog()
        {
            return await DialogService.ShowTransmitterConnectionFailedDialog(
                Localization.TransmitterErrorDialogTitle,
                Localization.TransmitterErrorDialogDescription,
                Localization.TroubleshootDialogButton,
                Localization.SetupLaterDialogButton);
        }

        /// <summary>
        /// Switches the button label: SteadyLight keeps ButtonTitle, and any other light shows
        /// ButtonSkip. Next is re-evaluated because CanGoNext depends on the selection. These side
        /// effects run even when the value is unchanged.
        /// </summary>
        public TestLight TestLightSelected
        {
            get => _testLightSelected;
            set
            {
                SetProperty(ref _testLightSelected, value);

                ButtonTitle = value.TestLightType == TestLightType.SteadyLight ? Localization.ButtonTitle : Localization.ButtonSkip;
                NextCommand.RaiseCanExecuteChanged();
            }
        }
    }

    /// <summary>
    /// Immutable item for the light list; Id is the enum name, for example "SteadyLight".
    /// </summary>
    public class TestLight
    {
        public TestLight(TestLightType testLightType, string testLightText)
        {
            TestLightText = testLightText;
            TestLightType = testLightType;
        }

        public string Id => TestLightType.ToString();
        public string TestLightText { get; }
        public TestLightType TestLightType { get; }
    }
}
