/*
 * Lets the user type an invitation code and join a family with it. The code passes a local format
 * check and then a server check. Prepare stores a flag from the caller that decides what happens
 * after a successful join: either NewFamilyAssociatedMessage is published and the screen closes,
 * or the shared LucyContext is marked and the gatekeeper's EnterAsync is called. Editing the code
 * clears the shown error and re-evaluates Submit, which needs a non-empty code.
 */
using System;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Lucy.Core.Common.Messages;
using Lucy.Core.Common.Services;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.CI;
using Lucy.Core.Services.LucyApi;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Lucy.Core.Validators;
using Lucy.Core.Models;

namespace Lucy.Core.ViewModels.FamilySetup
{
    public class JoinFamilyViewModel : BaseViewModel<bool>
    {
        public MvxAsyncCommand Back { get; }
        public MvxAsyncCommand Submit { get; }
        private readonly IGatekeeper _gatekeeper;
        private readonly LucyContext _lucyContext;
        private readonly IMvxMessenger _messenger;
        private readonly IInvitationService _invitationService;
        /// <summary>
        /// Set only in Prepare. After a successful join it chooses between closing back to the
        /// caller and entering through the gatekeeper.
        /// </summary>
        private bool _shouldFinalizeOnSuccess;

        public JoinFamilyViewModel(
            IInvitationService invitationService,
            IGatekeeper gatekeeper,
            LucyContext lucyContext,
            IMvxMessenger messenger)
        {
            _gatekeeper = gatekeeper;
            _lucyContext = lucyContext;
            _messenger = messenger;
            _invitationService = invitationService;
            Localization = LocalizationService.Localized.JoinFamily;
            Back = new MvxAsyncCommand(OnBack);
            // Submit stays disabled while the code is null or empty; the InvitationCode setter
            // raises CanExecuteChanged so this predicate is re-read after each edit.
            Submit = new MvxAsyncCommand(OnSubmit, () => !string.IsNullOrEmpty(InvitationCode));            
        }

        public override void Prepare(bool shouldFinalizeOnSuccess)
        {
            _shouldFinalizeOnSuccess = shouldFinalizeOnSuccess;
        }

        private async Task OnBack() => await NavigationService.Close(this);

        private async Task OnSubmit()
        {
            // The local format check runs first, so a malformed code never reaches the server.
            // Only the first validation error is shown.
            var validationResult = new InvitationCodeValidator(LocalizationService).Validate(new InvitationCode(InvitationCode));
            if (!validationResult.IsValid)
            {
                CodeErrorMessage = validationResult.Errors[0].ErrorMessage;
                return;
            }

            // HandleRequestAsync decides through its bool result whether to continue; on false the
            // method returns without changing any state here.
            var getDataTask = Task.Run(async () => await _invitationService.ValidateInvitationCodeAsync(InvitationCode));
            if (!await HandleRequestAsync(getDataTask, ErrorAction.Alert))
            {
                return;

            }
            // Result is read only after HandleRequestAsync has reported success.
            var validated = getDataTask.Result;

            // A false value means the server rejected the code. The localized wrong-code text is
            // then shown as a field error, not an alert.
            if (validated.Value)
            {
                AnalyticsHelper.TrackEvent("Joined Care Team");
                if (_shouldFinalizeOnSuccess)
                {
                     _messenger.Publish(new NewFamilyAssociatedMessage(this));
                     await NavigationService.Close(this);
                }
                else
                {
                    // The flag is set before EnterAsync is called, so the shared context already
                    // shows the join when the gatekeeper runs.
                    _lucyContext.HasJoinedFamily = true;
                    var response = await _gatekeeper.EnterAsync();
                    await HandleRequestError(response?.Error);
                }
            }
            else
            {
                CodeErrorMessage = Localization.WrongCodeError;
            }
        }

        //Props
        public Common.Services.Localization.Localization.JoinFamily Localization { get; }

        private string _invitationCode;
        public string InvitationCode
        {
            get => _invitationCode;
            set
            {
                // SetProperty returns true only when the value really changed, so the stale error
                // is cleared and Submit re-evaluated only on real edits.
                if (SetProperty(ref _invitationCode, value))
                {
                    CodeErrorMessage = null;
                    Submit.RaiseCanExecuteChanged();
                }
            }
        }

        private string _codeErrorMessage;
        public string CodeErrorMessage
        {
            get => _codeErrorMessage;
            set => SetProperty(ref _codeErrorMessage, value);
        }
    }
}
