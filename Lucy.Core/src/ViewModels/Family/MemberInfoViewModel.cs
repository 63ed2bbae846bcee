/*
 * Shows one family member's details and offers actions chosen from two facts passed in at
 * navigation: whether the member is the current user, and whether the current user owns the team.
 * Prepare stores both and sets the button texts and visibility, and the commands then branch on
 * the same facts. Leaving, removing and transferring all go through SendRequest. It asks for
 * confirmation and runs the service call. On success it logs an analytics event, publishes
 * NewFamilyAssociatedMessage so the members list reloads, and closes this screen. An owner viewing
 * their own entry is sent to a separate leaving screen instead.
 */
using Braritra.Shared.Localization;
using Braritra.Shared.Logging;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common;
using Lucy.Core.Common.Messages;
using Lucy.Core.Common.Models.Family;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Services.LucyApi;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;
using Lucy.Core.Common.Utilities;

namespace Lucy.Core.ViewModels.Family
{
    public class MemberInfoViewModel : BaseViewModel<(FamilyMember FamilyMember, bool IsCurrentUserTeamOwner)>
    {
        private readonly IFamilyGroupService _familyGroupService;

        public MemberInfoViewModel(IFamilyGroupService familyGroupService)
        {
            _familyGroupService = familyGroupService;
            Localization = LocalizationService.Localized.FamilyMember;

            BackCommand = new MvxAsyncCommand(OnBackAsync);
            PrimaryCommand = new MvxAsyncCommand(OnPrimaryAsync);
            SecondaryCommand = new MvxAsyncCommand(OnSecondaryAsync);
        }

        /// <summary>
        /// The owner-and-self check comes first, because a self-view would otherwise take the plain
        /// leave path.
        /// </summary>
        private Task OnSecondaryAsync()
        {
            if (_familyMember.IsCurrentUser && _isCurrentUserTeamOwner)
            {
                return NavigationService.Navigate<OwnerLeavesFamilyViewModel>();
            }

            if (_familyMember.IsCurrentUser)
            {
                return LeaveTeam();
            }

            // Reaching this line means another member is shown, and the Remove button is shown
            // only when the current user is the owner.
            return RemoveMember();
        }

        private Task OnPrimaryAsync()
        {
            return TransferOwnership();
        }

        private Task OnBackAsync()
        {
            return NavigationService.Close(this);
        }

        private Task RemoveMember()
        {
            var title = string.Format(Localization.RemoveDialogTitle, Name);
            var description = string.Format(Localization.RemoveDialogDescription, Name);
            var button = Localization.RemoveDialogButton;
            // The member's name is formatted into both dialog texts.
            return SendRequest(async () => await _familyGroupService.RemoveFromFamily(_familyMember.Id), title, description, button, "Removed member from Care Team", new NewFamilyAssociatedMessage(this));
        }

        private Task LeaveTeam()
        {
            var title = Localization.LeaveCareTeamDialogTitle;
            var description = Localization.LeaveCareTeamDialogDescription;
            var button = Localization.LeaveCareTeamDialogButton;
            // Leaving is done by calling CreateFamilyAsync with null.
            return SendRequest(async () => await _familyGroupService.CreateFamilyAsync(null), title, description, button, "Left Care Team", new NewFamilyAssociatedMessage(this));
        }

        private Task TransferOwnership()
        {
            var title = Localization.TransferOwnershipDialogTitle;
            var description = Localization.TransferOwnershipDialogDescription;
            var button = Localization.TransferOwnershipDialogButton;
            // Passes false as the second argument. TransferOwnershipViewModel passes true and also
            // logs a leave event.
            return SendRequest(async () => await _familyGroupService.TransferOwnershipAsync(_familyMember.Id, false), title, description, button, "Care Team owner transferred ownership", new NewFamilyAssociatedMessage(this));
        }

        private async Task SendRequest(Func<Task<ResponseData>> request, string dialogTitle, string dialogDescription, string dialogButton, string analyticsMessage, MvxMessage onSuccessMessage)
        {
            // Cancelling the dialog returns without sending any request.
            if (!await DialogService.ShowAlert(dialogTitle, dialogDescription, dialogButton, true, true))
            {
                return;
            }
            
            // The result is tested as a success flag, and general errors show an alert.
            var response = await HandleRequestAsync(
                Task.Run(() => request.Invoke()),
                generalErrorAction: ErrorAction.Alert
            );

            if (response)
            {
                AnalyticsHelper.TrackEvent(analyticsMessage);
                Messenger.Publish(onSuccessMessage);
                // Closing returns to the members list, which reloads because of the message just
                // published.
                await OnBackAsync();
            }
        }

        private FamilyMember _familyMember;
        private bool _isCurrentUserTeamOwner;

        public Localization.FamilyMember Localization { get; }
        /// <summary>
        /// These read _familyMember, so they are valid only after Prepare.
        /// </summary>
        public string Name => _familyMember.Name;
        public string Email => _familyMember.Email;
        public string PhoneNumber => _familyMember.PhoneNumber;
        public string AccountType { get; private set; }

        public MvxAsyncCommand PrimaryCommand { get; }
        public MvxAsyncCommand SecondaryCommand { get; }
        public MvxAsyncCommand BackCommand { get; }

        public string PrimaryButtonText { get; private set; }
        public string SecondaryButtonText { get; private set; }
        public bool PrimaryButtonVisible { get; private set; }
        public bool SecondaryButtonVisible { get; private set; }

        /// <summary>
        /// Receives the navigation parameter; it has to run before any command or property that
        /// reads the member.
        /// </summary>
        public override void Prepare((FamilyMember FamilyMember, bool IsCurrentUserTeamOwner) parameters)
        {
            _familyMember = parameters.FamilyMember;
            _isCurrentUserTeamOwner = parameters.IsCurrentUserTeamOwner;
            AccountType = parameters.FamilyMember.IsOwner
                ? Localization.TeamOwner
                : Localization.TeamMember;
            SetupButtons();
        }

        private void SetupButtons()
        {
            // On your own entry only the leave button is shown, whether or not you own the team;
            // ownership decides where it leads in OnSecondaryAsync.
            if (_familyMember.IsCurrentUser)
            {
                PrimaryButtonVisible = false;
                SecondaryButtonVisible = true;
                SecondaryButtonText = Localization.LeaveCareTeam;
                return;
            }
            
            if (_isCurrentUserTeamOwner)
            {
                PrimaryButtonVisible = true;
                SecondaryButtonVisible = true;
                PrimaryButtonText = Localization.TransferOwnership;
                SecondaryButtonText = Localization.Remove;
                return;
            }

            // A non-owner looking at someone else gets no actions.
            PrimaryButtonVisible = false;
            SecondaryButtonVisible = false;
        }
    }
}
