/*
 * Screen where the user types the transmitter code behind a fixed "SN (21) " prefix, used for
 * first registration and, when prepared with true, for replacing a transmitter. Every edit re-runs
 * the validator and refreshes Next. Next strips the prefix and spaces, rejects codes whose fifth
 * character is '2' with a gateway dialog, and sends the first 12 characters to the transmitter
 * service. On success the full stripped code is stored in LucyContext and
 * TransmitterUpdatedMessage is published. The replace path then confirms and goes back, while the
 * first-time path opens CodeRegisteredViewModel.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Braritra.Shared.Rest.Exceptions;
using Braritra.Shared.Rest.Models;
using Lucy.Core.CI.Messages;
using Lucy.Core.CI.Services.LucyApi;
using Lucy.Core.CI.Utilities;
using Lucy.Core.CI.Validators;
using Lucy.Core.Common.Models.ValidationInterfaces;
using Lucy.Core.Common.Services;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.Dialogs;
using Lucy.Core.Common.ViewModels;
using Lucy.Core.Common.ViewModels.Base;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Lucy.Core.CI.ViewModels.Transmitter
{
    public class TransmitterCodeViewModel : HardwareSetupBaseViewModel<Localization.RegisterTransmitter>, IHasTransmitterCode, IMvxViewModel<bool>
    {
        private readonly ITransmitterService _transmitterService;
        private readonly LucyContext _lucyContext;
        private readonly IMvxMessenger _messenger;
        
        public int TransmitterCodeMaxLength => TransmitterCodeHelper.TransmitterCodeMaxLength;
        /// <summary>
        /// The 8 matches the length of TransmitterCodePrefix, "SN (21) ".
        /// </summary>
        public int TransmitterCodeMaxFormattedLength => TransmitterCodeMaxLength + 4 + 8;
        /// <summary>
        /// The field starts out holding this prefix; CanGoNext and OnNext both measure against its
        /// length.
        /// </summary>
        public string TransmitterCodePrefix = "SN (21) ";

        /// <summary>
        /// Set by Prepare; it selects the titles, the button text and the success path in OnNext.
        /// </summary>
        private bool _replacingTransmitter;
        private string _transmitterCode;
        private string _transmitterCodeErrorMessage;

        public TransmitterCodeViewModel(ITransmitterService transmitterService, LucyContext lucyContext, IMvxMessenger messenger) 
        : base(VideoUrls.RegisterTransmitter)
        {
            _transmitterService = transmitterService;
            _lucyContext = lucyContext;
            _messenger = messenger;
            Localization = LocalizationService.Localized.RegisterTransmitter;
            // Goes through the setter, so validation and Next's can-execute run once at
            // construction.
            TransmitterCode = TransmitterCodePrefix;
        }
        
        /// <summary>
        /// Requires at least one character after the prefix. For example, "SN (21) " alone (8
        /// characters) keeps Next disabled, while "SN (21) 1" enables it.
        /// </summary>
        protected override bool CanGoNext => !string.IsNullOrEmpty(TransmitterCode) && TransmitterCode.Length > TransmitterCodePrefix.Length;

        protected override async Task OnNext()
        {
            ActivateValidation();
            // A failed check stops here, with TransmitterCodeErrorMessage already set by
            // ValidateCore.
            if (!Validate())
                return;

            // Example: "SN (21) 1234 5678 9012" becomes "123456789012".
            var code = _transmitterCode
                .Substring(TransmitterCodePrefix.Length)
                .Replace(" ", string.Empty);

            // Only index 4 of the stripped code is checked; in the example above that character is
            // '5', so the code passes.
            if (await IsGatewayCode(code))
            {
                await DialogService.ShowAlert(
                    Localization.GatewayCodeUsedDialogTitle, 
                    Localization.GatewayCodeUsedDialogDescription,
                    Localization.GatewayCodeUsedDialogButton );
                return;
            }

            // Only the first 12 characters are sent; any further characters remain in code and are
            // stored in LucyContext below.
            Task<ResponseData> request = Task.Run(() => _transmitterService.ConnectTransmitterAsync(code.Substring(0, 12)));
            // ErrorAction.None leaves error reporting to the handler. A ConflictException shows
            // the code-in-use alert, and any other failure shows the generic action-failed toast.
            // In both cases nothing is stored.
            if (await HandleRequestAsync(request, ErrorAction.None, async (ex) =>
                {
                    if (ex is ConflictException)
                    {
                        await DialogService.ShowAlert(
                            Localization.CodeInUseDialogTitle,
                            Localization.CodeInUseDialogDescription,
                            DialogsLocalization.OK);
                    }
                    else
                    {
                        DialogService.ShowActionFailedToast();
                    }
                }))
            { 
                // Stored before the message is published, so subscribers reading LucyContext see
                // the new code.
                _lucyContext.TransmitterCode = code; 
                _messenger.Publish(new TransmitterUpdatedMessage(this));
                if (_replacingTransmitter)
                {
                    AnalyticsHelper.TrackEvent("Transmitter replaced", ("TransmitterCode", _lucyContext.TransmitterCode));
                    // Shows a confirmation and then calls OnBack, returning to the previous screen
                    // instead of moving forward.
                    await ConfirmAndFinish();
                }
                else
                {
                    AnalyticsHelper.TrackEvent("Transmitter connected", ("TransmitterCode", _lucyContext.TransmitterCode));
                    await NavigationService.Navigate<CodeRegisteredViewModel>();
                }
            }
        }

        private async Task<bool> IsGatewayCode(string code)
        {
            return code[4] == '2';
        }
        
        private async Task ConfirmAndFinish()
        {  
            var title = Localization.ConnectedDialogTitle;
            var messageText = Localization.ConnectedDialogDescription;
            await DialogService.ShowAlert(title, messageText, DialogsLocalization.OK);
            await OnBack();
        }
        /// <summary>
        /// Clears the previous message first so a passing check leaves no stale error; on failure
        /// only the first error message is shown.
        /// </summary>
        protected override bool ValidateCore()
        {
            TransmitterCodeErrorMessage = null;
            
            var validator = new TransmitterCodeValidator(LocalizationService);
            var result = validator.Validate(this);
            if (result.IsValid) 
                return true;

            TransmitterCodeErrorMessage = result.Errors?.FirstOrDefault()?.ErrorMessage;
            
            return false;
        }

        public string TransmitterCode
        {
            get => _transmitterCode;
            set
            {
                // Only a real change revalidates and refreshes Next, because SetProperty returns
                // false for an equal string.
                if (SetProperty(ref _transmitterCode, value)) 
                { 
                    Validate(); 
                    NextCommand.RaiseCanExecuteChanged(); 
                }
            }
        }
        
        public string TransmitterCodeErrorMessage
        {
            get => _transmitterCodeErrorMessage;
            set => SetProperty(ref _transmitterCodeErrorMessage, value);
        }

        /// <summary>
        /// Receives the navigation parameter; true selects replace mode for the texts below and for
        /// the success path in OnNext.
        /// </summary>
        public void Prepare(bool parameter) => _replacingTransmitter = parameter;
        public string Title => _replacingTransmitter ? Localization.ReplaceTitle : Localization.Title;
        public string Subtitle => _replacingTransmitter ? Localization.ReplaceSubtitle : Localization.Subtitle;
        public string ButtonText => _replacingTransmitter ? Localization.ReplaceButtonTitle : Localization.ButtonTitle;
    }
}
