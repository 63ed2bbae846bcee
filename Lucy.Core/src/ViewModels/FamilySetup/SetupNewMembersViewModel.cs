/*
 * Lets the user send family invitations by SMS or email, one at a time, and then finish. The
 * selected invitation type drives the input title, the starting input (the phone prefix for SMS,
 * empty for email), the validator used in ValidateCore, and the contact-picker branch. The primary
 * button reads Done while the input is only a placeholder, and pressing it then finishes instead
 * of sending. Before a send goes out, the code checks the country code, validates the input, and
 * asks the server whether the communication type is blocked. After a send the user either finishes
 * or resets the form for another invite. Close publishes NewFamilyAssociatedMessage and closes, or
 * calls the gatekeeper's EnterAsync, depending on the flag passed to Prepare.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using FluentValidation.Results;
using Lucy.Core.Common.Messages;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Models.Family;
using Lucy.Core.Common.Services;
using Lucy.Core.Common.Services.Contacts;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Common.Validators;
using Lucy.Core.Common.ViewModels;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Services.Misc;
using Lucy.Core.Services.LucyApi;
using Lucy.Core.Validators;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Lucy.Core.ViewModels.FamilySetup
{
    /// <summary>
    /// Implements IHasEmail so the EmailValidator in ValidateCore can validate the view model
    /// itself; Email simply exposes InputData.
    /// </summary>
    public class SetupNewMembersViewModel : BaseViewModel<bool>,
        Common.Models.ValidationInterfaces.IHasEmail
    {
        private readonly IInvitationService _invitationService;
        private readonly IContactPickerService _contactPickerService;
        private readonly IGatekeeper _gatekeeper;
        private readonly IPhoneNumberService _phoneNumberService;
        private readonly ILegalService _legalService;
        private readonly IUserService _userService;
        private bool _shouldFinalizeOnSuccess;

        /// <summary>
        /// Immutable pair of a title and contact data, both set only through the constructor.
        /// </summary>
        public class Invitation
        {
            public Invitation(string title, string contactData)
            {
                Title = title;
                ContactData = contactData;
            }

            public string Title { get; }
            public string ContactData { get; }
        }

        /// <summary>
        /// Picker entry that pairs a display title with its InvitationType; the inherited Selected
        /// flag is set on the initial choice in Initialize.
        /// </summary>
        public class InvitationTypeModel : SelectionListItem
        {
            public InvitationType InvitationType { get; }

            public InvitationTypeModel(string title, InvitationType invitationType)
            {
                Title = title;
                InvitationType = invitationType;
            }
        }

        public SetupNewMembersViewModel(
            IInvitationService invitationService,
            IContactPickerService contactPickerService,
            IGatekeeper gatekeeper,
            IPhoneNumberService phoneNumberService,
            ILegalService legalService,
            IUserService userService)
        {
            _invitationService = invitationService;
            _contactPickerService = contactPickerService;
            _gatekeeper = gatekeeper;
            _phoneNumberService = phoneNumberService;
            _legalService = legalService;
            _userService = userService;

            Localization = LocalizationService.Localized.InviteNewMembers;

            // Written to the backing field, not InputData, so the setter's button update and
            // Validate call do not run while no invitation type is selected yet.
            _inputData = PhoneNumberInitValue;

            PrimaryCommand = new MvxAsyncCommand(OnPrimaryExecutedAsync);
            ChooseFromContacts = new MvxAsyncCommand(OnChooseFromContactsAsync);
            BackCommand = new MvxAsyncCommand(OnBack);
            PickInvitationTypeCommand = new MvxAsyncCommand(OnPickInvitationTypeAsync);

            // The order matters: Initialize picks index 0 (SMS) when SMS invitations are allowed
            // and index 1 (email) otherwise.
            InvitationTypes = new List<InvitationTypeModel>
            {
                new InvitationTypeModel(Localization.Sms, InvitationType.Sms),
                new InvitationTypeModel(Localization.Email, InvitationType.Email)
            };
        }

        private async Task OnPickInvitationTypeAsync()
        {
            // The picker returns a SelectionListItem. The "as" cast yields null on cancel or for
            // any other item type, and the current selection is then kept.
            var result = await NavigationService.Navigate<PickerViewModel, IEnumerable<SelectionListItem>, SelectionListItem>(InvitationTypes) as InvitationTypeModel;
            SelectedInvitationType = result ?? SelectedInvitationType;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Assigning the type runs UpdateLabels through the setter, which resets InputData. For
            // example, when AllowSmsInvitations is false, index 1 selects Email and the input
            // starts empty.
            SelectedInvitationType = InvitationTypes[CanChangeInvitationType ? 0 : 1];
            SelectedInvitationType.Selected = true;
            UpdateInvitationInputTitle();
            UpdateSendInviteButton();
        }

        /// <summary>
        /// Read from the legal service on each access; false makes email the starting type in
        /// Initialize.
        /// </summary>
        public bool CanChangeInvitationType => _legalService.AllowSmsInvitations;

        public override void Prepare(bool shouldFinalizeOnSuccess)
        {
            _shouldFinalizeOnSuccess = shouldFinalizeOnSuccess;
        }

        private async Task OnBack() => await NavigationService.Close(this);

        public MvxAsyncCommand PickInvitationTypeCommand { get; }

        private List<InvitationTypeModel> InvitationTypes { get; }

        public InvitationTypeModel SelectedInvitationType
        {
            get => _selectedInvitationType;
            set
            {
                if (SetProperty(ref _selectedInvitationType, value))
                {
                    // Runs only on a real type change, so the input is reset and a phone number is
                    // never validated as an email, or the other way round.
                    UpdateLabels();
                }
            }
        }

        private void UpdateLabels()
        {
            UpdateInvitationInputTitle();
            // The InputData setter then refreshes the button text and re-validates for the new
            // type.
            InputData = SelectedInvitationType.InvitationType == InvitationType.Sms ? PhoneNumberInitValue : string.Empty;
        }

        public string InputTitle
        {
            get => _inputTitle;
            set => SetProperty(ref _inputTitle, value);
        }

        public string InputData
        {
            get => _inputData;
            set
            {
                if (SetProperty(ref _inputData, value))
                {
                    UpdateSendInviteButton();
                    // Each real change refreshes the Send/Done text and re-runs validation through
                    // ValidateCore.
                    Validate();
                }
            }
        }

        public string Email => InputData;

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        public MvxAsyncCommand PrimaryCommand { get; }
        public MvxAsyncCommand ChooseFromContacts { get; }
        public MvxAsyncCommand BackCommand { get; }

        public string PrimaryButtonText
        {
            get => _primaryButtonText;
            set => SetProperty(ref _primaryButtonText, value);
        }

        public Common.Services.Localization.Localization.InviteNewMembers Localization { get; }

        protected override bool ValidateCore()
        {
            // Cleared first, so a passing result leaves no stale message.
            ErrorMessage = null;
            ValidationResult result;

            switch (SelectedInvitationType.InvitationType)
            {
                case InvitationType.Sms:
                    // SMS input is wrapped in PhoneNumber and checked with the phone-number
                    // service; the email branch validates this object through IHasEmail.
                    result = new PhoneNumberValidator(LocalizationService, _phoneNumberService).Validate(new PhoneNumber(InputData));
                    break;
                case InvitationType.Email:
                    result = new EmailValidator(LocalizationService).Validate(this);
                    break;
                default:
                    // Only Sms and Email are handled; any other value throws.
                    throw new ArgumentOutOfRangeException(nameof(InvitationType));
            }

            if (result.IsValid)
            {
                return true;
            }

            // Only the first error is shown; the null-conditionals leave ErrorMessage null when
            // there is no error list or it is empty.
            ErrorMessage = result.Errors?.FirstOrDefault()?.ErrorMessage;
            return false;
        }

        /// <summary>
        /// For example, a Prefix of "1" gives "+1".
        /// </summary>
        private string PhoneNumberInitValue => $"+{_phoneNumberService.Prefix}";

        /// <summary>
        /// True for empty input, a lone "+", or, for SMS, a bare prefix such as "+1" that
        /// IsValidPrefix accepts. The null-conditional on the field lets this run before any type
        /// is selected.
        /// </summary>
        private bool IsInputJustPlaceholder
        {
            get
            {
                return string.IsNullOrEmpty(InputData) || 
                       InputData == "+" ||
                       (_selectedInvitationType?.InvitationType == InvitationType.Sms &&
                        _phoneNumberService.IsValidPrefix(InputData));
            }
        }

        /// <summary>
        /// Returns the form to the placeholder state of the current type after a send, keeping the
        /// selected type.
        /// </summary>
        private void PrepareForNextInvite()
        {
            ErrorMessage = null;
            ResetValidation();
            UpdateLabels();
            UpdateSendInviteButton();
        }

        private void UpdateInvitationInputTitle()
        {
            InputTitle = SelectedInvitationType.InvitationType switch
            {
                InvitationType.Sms => Localization.PhoneNumberTitle,
                InvitationType.Email => Localization.EmailTitle,
                _ => null
            };
        }

        private void UpdateSendInviteButton()
        {
            // For example, "+1" alone shows Done, while "+15551234" shows SendInvite.
            PrimaryButtonText = !IsInputJustPlaceholder ? Localization.SendInvite : Localization.Done;
        }

        private async Task OnChooseFromContactsAsync()
        {
            switch (SelectedInvitationType.InvitationType)
            {
                case InvitationType.Sms:
                    var rawPhoneNumber = await _contactPickerService.GetNumberFromContacts();
                    if (!string.IsNullOrEmpty(rawPhoneNumber))
                    {
                        // If Format returns null, the prefix is prepended to the raw value. For
                        // example, raw "5551234" with prefix "1" becomes "+15551234". An empty or
                        // null pick leaves the input unchanged.
                        var formattedNumber = _phoneNumberService.Format(rawPhoneNumber) ?? $"+{_phoneNumberService.Prefix}{rawPhoneNumber}";
                        InputData = formattedNumber;
                    }
                    break;
                case InvitationType.Email:
                    var email = await _contactPickerService.GetEmailFromContacts();
                    if (!string.IsNullOrEmpty(email))
                    {
                        InputData = email;
                    }
                    break;
            }
        }

        private async Task OnPrimaryExecutedAsync()
        {
            // The button reads Done in this state, so pressing it finishes without sending.
            if (IsInputJustPlaceholder)
            {
                await Close();
                return;
            }

            // The country-code check runs before validation, so a disallowed number gets the
            // forbidden-operation dialog rather than a field error.
            if (SelectedInvitationType.InvitationType == InvitationType.Sms && !_legalService.IsCountryCodeNumberAllowed(InputData))
            {
                await DialogService.ShowAlert(Localization.ForbiddenOperationDialogTitle, Localization.ForbiddenOperationDialogDescription);
                return;
            }

            // Validation is activated only once the user tries to send.
            ActivateValidation();
            if (!Validate())
            {
                return;
            }

            // Email maps to INVITE_EMAIL and every other type to INVITE_SMS. A true Value stops
            // the send with the invite-limit alert.
            var isCommunicationTypeBlockedResult = await _userService.IsCommunicationTypeBlocked(SelectedInvitationType.InvitationType == InvitationType.Email ? CommunicationType.INVITE_EMAIL : CommunicationType.INVITE_SMS);
            if (isCommunicationTypeBlockedResult.Value)
            {
                await DialogService.ShowGenericAlert(DialogsLocalization.InviteLimitTitle, DialogsLocalization.InviteLimitDescription, DialogsLocalization.OK);
                return;
            }

            // The arguments are read when the task body runs, which is right after this line,
            // before the user can edit again.
            var sendInviteTask = Task.Run(() =>
                _invitationService.SendInvitationCodeAsync(
                    InputData,
                    CultureInfo.CurrentUICulture.Name,
                    SelectedInvitationType.InvitationType));

            // ErrorAction.None, plus a custom handler that shows the general error alert with text
            // chosen per type. The default arm throws for any other type. The block runs only when
            // HandleRequestAsync returns true.
            if (await HandleRequestAsync(sendInviteTask, ErrorAction.None, async _ =>
                await DialogService.ShowGeneralErrorAlert(
                    SelectedInvitationType.InvitationType switch
                    {
                        InvitationType.Sms => Localization.SmsErrorDialogDescription,
                        InvitationType.Email => Localization.EmailErrorDialogDescription,
                        _ => throw new InvalidOperationException()
                    })))
            {
                AnalyticsHelper.TrackEvent("Sent invite to Care Team");

                // A true result closes the screen; false keeps the user here with the form reset
                // for another invite.
                if (await DialogService.ShowTwoOptionsAlert(Localization.DialogTitle, Localization.DialogDescription, Localization.Done, Localization.InviteAnother))
                {
                    await Close();
                }
                else
                {
                    PrepareForNextInvite();
                }
            }
        }

        /// <summary>
        /// Shared by the Done-on-placeholder path and the post-send dialog.
        /// </summary>
        private async Task Close()
        {
            if (_shouldFinalizeOnSuccess)
            {
                Messenger.Publish(new NewFamilyAssociatedMessage(this));
                await NavigationService.Close(this);
            }
            else
            {
                await _gatekeeper.EnterAsync();
            }
        }

        //Vars
        private InvitationTypeModel _selectedInvitationType;
        private string _inputTitle;
        private string _inputData;
        private string _errorMessage;
        private string _primaryButtonText;
    }
}
