/*
 * Lists the other family members as candidates to take over ownership, lets one be selected, and
 * transfers ownership to it after confirmation. Candidates come from the member list that
 * FamilyMembersViewModel stored in LucyContext, read once in the constructor, so that list must be
 * set before this screen is created. The primary command is enabled only while an item is
 * selected. On success two analytics events are logged, NewFamilyAssociatedMessage is published,
 * and navigation pops back to the members list.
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
using MvvmCross.ViewModels;
using System.Linq;
using System.Threading.Tasks;
using Lucy.Core.CI;
using Lucy.Core.Common.Utilities;

namespace Lucy.Core.ViewModels.Family
{
    /// <summary>
    /// Selectable row; Selected raises change notifications so the view can redraw its mark.
    /// </summary>
    public class TransferOwnershipItem : MvxNotifyPropertyChanged
    {
        private bool _selected;

        /// <summary>
        /// Member id sent with the transfer request.
        /// </summary>
        internal int _id;

        public string Name { get; }
        public string UserInitials => UsernameInitialsHelper.GetInitials(Name);

        public string Email { get; }

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        public TransferOwnershipItem(FamilyMember member)
        {
            _id = member.Id;
            Name = member.Name;
            Email = member.Email;
        }
    }
    
    public class TransferOwnershipViewModel : BaseViewModel
    {
        private readonly IFamilyGroupService _familyGroupService;

        private readonly LucyContext _lucyContext;

        private TransferOwnershipItem _selectedItem;

        public MvxObservableCollection<TransferOwnershipItem> Items { get; } = new MvxObservableCollection<TransferOwnershipItem>();

        public TransferOwnershipViewModel(IFamilyGroupService familyGroupService, LucyContext lucyContext)
        {
            _familyGroupService = familyGroupService;
            _lucyContext = lucyContext;
            Localization = LocalizationService.Localized.TransferOwnership;

            PrimaryCommand = new MvxAsyncCommand(OnPrimaryAsync, () => SelectedItem is not null);
            BackCommand = new MvxAsyncCommand(OnBackAsync);
            ItemSelectedCommand = new MvxCommand<TransferOwnershipItem>(OnItemSelected);

            PopulateMembers();
        }

        /// <summary>
        /// Picks the explanation or the no-members text; when the current user is the only member,
        /// the list is empty.
        /// </summary>
        public string DescriptionText => Items?.Any() == true 
            ? Localization.Description 
            : Localization.NoMembers;

        private void OnItemSelected(TransferOwnershipItem item)
        {
            // Every other row is cleared first, so at most one row shows as selected.
            foreach (var otherItem in Items)
            {
                if (otherItem != item)
                {
                    otherItem.Selected = false;
                }
            }

            item.Selected = true;
            SelectedItem = item;
        }

        private void PopulateMembers()
        {
            // The current user is left out; for example, three members including you give two
            // rows.
            Items.ReplaceWith(_lucyContext.FamilyMembers.Where(m => !m.IsCurrentUser).Select(member => new TransferOwnershipItem(member)));
        }
        
        private Task OnBackAsync()
        {
            return NavigationService.Close(this);
        }

        private async Task OnPrimaryAsync()
        {
            // The command runs only with a selection, so the name is normally present; the ?.
            // keeps a missing selection from throwing here.
            var title = string.Format(Localization.TransferDialogTitle, SelectedItem?.Name);
            var description = Localization.TransferDialogDescription;
            var button = Localization.TransferDialogButton;
            if (await DialogService.ShowAlert(title, description, button, true, true))
            {
                await TransferOwnership();
            }
        }

        private async Task TransferOwnership()
        {
            var response = await HandleRequestAsync(
                Task.Run(() => _familyGroupService.TransferOwnershipAsync(SelectedItem._id, true)),
                generalErrorAction: ErrorAction.Alert
            );

            if (response)
            {
                AnalyticsHelper.TrackEvent("Care Team owner transferred ownership");
                AnalyticsHelper.TrackEvent("Left Care Team");
                Messenger.Publish(new NewFamilyAssociatedMessage(this));
                await NavigationService.PopTo(typeof(FamilyMembersViewModel));
            }
        }

        public TransferOwnershipItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                // CanExecuteChanged is raised only when the value actually changes, which enables
                // the primary button after the first pick.
                if (SetProperty(ref _selectedItem, value))
                {
                    PrimaryCommand.RaiseCanExecuteChanged();
                }
            }
        }
        
        public Localization.TransferOwnership Localization { get; }
        public MvxAsyncCommand BackCommand { get; }
        public MvxAsyncCommand PrimaryCommand { get; }
        public MvxCommand<TransferOwnershipItem> ItemSelectedCommand { get; }
    }
}
