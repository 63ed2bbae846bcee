/*
 * Builds the family screen's list from the family group service. Each load fetches the family and
 * rebuilds Sections as an active-members group and a pending-invitations group. It stores the
 * member list in the shared LucyContext for the transfer-ownership screen and re-raises HasMembers
 * and PrimaryButtonText. Loads run on Initialize, on pull-to-refresh, and when messages about a
 * new family association or a member joining or leaving arrive. Those messages only set a pending
 * flag. The flag is acted on at once if this screen is the current view model, and otherwise on
 * its next appearance. Selecting a member opens the details screen with that member and whether
 * the current user owns the team.
 */
using Lucy.Core.Common;
using Lucy.Core.Common.Messages;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Models.Family;
using Braritra.Shared.Localization;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.ViewModels.FamilySetup;
using Lucy.Core.Services.LucyApi;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lucy.Core.CI;
using Lucy.Core.Common.Utilities;
using Braritra.Shared.Logging;

namespace Lucy.Core.ViewModels.Family
{
    /// <summary>
    /// List row for an active member. It wraps the model and exposes, for binding, its name,
    /// initials built from that name, email, and the owner and current-user flags.
    /// </summary>
    public class FamilyMemberItem : IFamilyListItem
    {
        internal Common.Models.Family.FamilyMember Member { get; }

        public string Title => Member.Name;

        public string UserInitials => UsernameInitialsHelper.GetInitials(Title);

        public string Email => Member.Email;

        public bool IsOwner => Member.IsOwner;

        public bool IsCurrentUser => Member.IsCurrentUser;

        public Localization.Family Localization { get; }

        public FamilyMemberItem(Common.Models.Family.FamilyMember member, Localization.Family localization)
        {
            Member = member;
            Localization = localization;
        }
    }

    /// <summary>
    /// List row for an invitation that is not yet accepted; only the recipient is kept, as the
    /// title.
    /// </summary>
    public class PendingInvitationItem : IFamilyListItem
    {
        public string Title { get; }

        public PendingInvitationItem(InvitationModel model)
        {
            Title = model.Recipient;
        }
    }

    /// <summary>
    /// Titled group of rows. The items list is held by reference, and nothing in this file passes
    /// false for visible.
    /// </summary>
    public class FamilyMembersSection : IFamilyListItem
    {
        public string Title { get; }

        public List<IFamilyListItem> Items { get; }

        public bool Visible { get; }

        public FamilyMembersSection(string title, List<IFamilyListItem> items, bool visible = true)
        {
            Title = title;
            Items = items;
            Visible = visible;
        }
    }

    public class FamilyMembersViewModel : BaseViewModel
    {
        private readonly IFamilyGroupService _familyGroupService;
        private readonly LucyContext _lucyContext;
        /// <summary>
        /// Set when a message asks for a reload; read and cleared by HandleRefreshIfRequired.
        /// </summary>
        private bool _mustRefresh;

        /// <summary>
        /// True when the last load that had members found one who is both owner and current user.
        /// It is passed to the member details screen to decide which actions it offers.
        /// </summary>
        private bool _isCurrentUserTeamOwner;

        public MvxObservableCollection<FamilyMembersSection> Sections { get; } = new MvxObservableCollection<FamilyMembersSection>();
        public FamilyMembersViewModel(IFamilyGroupService familyGroupService, LucyContext lucyContext)
        {
            _familyGroupService = familyGroupService;
            _lucyContext = lucyContext;
            Localization = LocalizationService.Localized.Family;

            Refresh = new MvxAsyncCommand(OnRefresh);
            BackCommand = new MvxAsyncCommand(OnBack);
            PrimaryCommand = new MvxAsyncCommand(OnPrimary);
            SecondaryCommand = new MvxAsyncCommand(OnSecondary);
            MemberSelectedCommand = new MvxAsyncCommand<IFamilyListItem>(OnMemberSelected);
            // Both paragraph commands share one handler; the flag picks the create texts or the
            // connect texts.
            FirstParagraphSelectedCommand = new MvxAsyncCommand(() => OnParagraphSelected());
            SecondParagraphSelectedCommand = new MvxAsyncCommand(() => OnParagraphSelected(false));

            // Tokens are kept in MessengerTokens because MvvmCross subscriptions last only while
            // their token is referenced. A new family association published from any screen
            // schedules a reload here.
            MessengerTokens.Add(Messenger.Subscribe<NewFamilyAssociatedMessage>((_) => ForceRefresh()));
            MessengerTokens.Add(Messenger.Subscribe<NotificationReceivedMessage>(NotificationReceived));
        }
        
        private Task OnParagraphSelected(bool first = true)
        {
            var title = first ? Localization.CreateInfoDialogTitle : Localization.ConnectInfoDialogTitle;
            var description = first ? Localization.CreateInfoDialogDescription : Localization.ConnectInfoDialogDescription;

            // Info-only alert with no button text; its result is passed back to the command
            // without being checked.
            return DialogService.ShowAlert(title, description, null, true, false);
        }
        
        public override async Task Initialize()
        {
            await base.Initialize();

            // IsLoading also acts as a guard, because HandleRefreshIfRequired does not reload
            // while it is true.
            IsLoading = true;

            await RetrieveDataAsync();
            
            IsLoading = false;
        }

        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            // Coming back to this screen after another screen published a change runs the deferred
            // reload here.
            await HandleRefreshIfRequired();
        }

        private async Task HandleRefreshIfRequired()
        {
            // If a load is already running, the pending request is cleared and no second load
            // starts.
            if (IsLoading)
            {
                _mustRefresh = false;
                return;
            }
            
            if (_mustRefresh)
            {
                // The flag is cleared before the load, so one request causes at most one reload.
                _mustRefresh = false;
                IsLoading = true;
                await RetrieveDataAsync();
                IsLoading = false;
            }
        }

        public Localization.Family Localization { get; }

        public MvxAsyncCommand Refresh { get; }
        public MvxAsyncCommand BackCommand { get; }
        public MvxAsyncCommand PrimaryCommand { get; }
        public MvxAsyncCommand SecondaryCommand { get; }
        public MvxAsyncCommand<IFamilyListItem> MemberSelectedCommand { get; }
        public MvxAsyncCommand FirstParagraphSelectedCommand { get; }
        public MvxAsyncCommand SecondParagraphSelectedCommand { get; }

        /// <summary>
        /// True when any section has at least one row, so pending invitations alone also count. For
        /// example, zero members and one invitation give true and the invite button text.
        /// </summary>
        public bool HasMembers => Sections is not null && Sections.Any(section => section.Items.Any());
        public string PrimaryButtonText => HasMembers ? Localization.InviteMembersButton : Localization.CreateButton;
        public string SecondaryButtonText => Localization.ConnectButton;

        private bool _isRefreshing;
        /// <summary>
        /// Pull-to-refresh indicator, kept apart from IsLoading, so a manual refresh does not stop
        /// the deferred-reload check.
        /// </summary>
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        private async Task RetrieveDataAsync()
        {
            // Errors go to the shared handler first. The list is rebuilt only on success, so a
            // null or failed response leaves the previous sections in place.
            var family = await _familyGroupService.GetFamilyAsync();
            await HandleRequestError(family?.Error);

            if (family?.IsSuccessful ?? false)
            {
                PopulateMembersList(family?.Value);
            }

            // Both computed properties depend on Sections and are raised on every path, including
            // failure.
            await RaisePropertyChanged(nameof(HasMembers));
            await RaisePropertyChanged(nameof(PrimaryButtonText));
        }

        private void PopulateMembersList(FamilyModel family)
        {
            // Sections are cleared before the null check, so a successful response with no value
            // empties the list.
            Sections.Clear();

            if (family is null) return;

            var hasActiveMembers = family.FamilyMembers is not null && family.FamilyMembers.Any();
            var hasPendingInvitations = family.PendingInvitations is not null && family.PendingInvitations.Any();

            if (hasActiveMembers)
            {
                // TransferOwnershipViewModel reads this list to build its candidates, so it has to
                // be set before that screen opens.
                _lucyContext.FamilyMembers = family.FamilyMembers;

                // The explicit IFamilyListItem lambda return type makes ToList produce the
                // List<IFamilyListItem> that the section constructor takes.
                var activeUsers = family.FamilyMembers.Select(IFamilyListItem (m) => new FamilyMemberItem(m, Localization)).ToList();
                var activeUsersSection = new FamilyMembersSection(Localization.ActiveUsers, activeUsers);
                Sections.Add(activeUsersSection);

                // Recomputed only when members exist; otherwise the value from an earlier load
                // stays.
                _isCurrentUserTeamOwner = family.FamilyMembers.Any(m => m.IsOwner && m.IsCurrentUser);
            }

            if (hasPendingInvitations)
            {
                var pendingInvitations = family.PendingInvitations.Select(IFamilyListItem (i) => new PendingInvitationItem(i)).ToList();
                var pendingInvitationsSection = new FamilyMembersSection(Localization.PendingInvitations, pendingInvitations);
                Sections.Add(pendingInvitationsSection);
            }
        }

        private async void ForceRefresh()
        {
            // Set first, so that when this screen is not on top the reload still happens on its
            // next appearance.
            _mustRefresh = true;
            if (ViewTracker.CurrentViewModel == this)
            {
                await HandleRefreshIfRequired();
            }
        }

        private async Task OnRefresh()
        {
            IsRefreshing = true;
            await RetrieveDataAsync();
            IsRefreshing = false;
        }

        private async Task OnMemberSelected(IFamilyListItem item)
        {
            // Invitation and section rows are ignored; only active members open the details
            // screen.
            if (item is FamilyMemberItem member)
            {
                await NavigationService.Navigate<MemberInfoViewModel, (FamilyMember, bool)>((member.Member, _isCurrentUserTeamOwner));
            }
        }
        
        private async Task OnSecondary()
        {
            var title = Localization.ConnectDialogTitle;
            var description = Localization.ConnectDialogDescription;
            var button = Localization.Continue;
            var showCancelButton = true;
            // Navigates to the join screen only after the user confirms the dialog.
            var goAhead = await DialogService.ShowAlert(title, description, button, true, showCancelButton);
            if (goAhead)
            {
                await NavigationService.Navigate<JoinFamilyViewModel, bool>(true);
            }
        }

        private async Task OnPrimary()
        {
            // With no rows the button means create, so a confirmation comes first. With rows it
            // goes straight to the same setup screen for inviting members.
            if (!HasMembers)
            {
                var title = Localization.CreateDialogTitle;
                var description = Localization.CreateDialogDescription;
                var button = Localization.Continue;
                var showCancelButton = true;
                var goAhead = await DialogService.ShowAlert(title, description, button, true, showCancelButton);
                if (!goAhead)
                {
                    return;
                }
            }
            
            await NavigationService.Navigate<SetupNewMembersViewModel, bool>(true);
        }

        private async Task OnBack()
        {
            _familyGroupService.Dispose();
            await NavigationService.Close(this);
        }

        private void NotificationReceived(NotificationReceivedMessage message)
        {
            // Only member-joined and member-removed notifications cause a reload; all other types
            // are ignored.
            switch (message.NotificationType)
            {
                case NotificationType.AlertCareTeamMemberJoined:
                case NotificationType.AlertCareTeamMemberRemoved:
                    ForceRefresh();
                    break;
            }
        }
    }
}
