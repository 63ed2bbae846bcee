/*
 * Lets a team owner who wants to leave choose between two paths. The primary path opens the
 * transfer screen to hand ownership to another member. The secondary path discards the whole
 * family. Discarding asks for confirmation and calls CreateFamilyAsync with null. On success it
 * logs an event, publishes NewFamilyAssociatedMessage, and pops back to the members list so it
 * reloads.
 */
using Braritra.Shared.Localization;
using Braritra.Shared.Logging;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Services.LucyApi;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using System.Threading.Tasks;
using Lucy.Core.Common.Messages;
using Lucy.Core.Common.Utilities;

namespace Lucy.Core.ViewModels.Family
{
    public class OwnerLeavesFamilyViewModel : BaseViewModel
    {
        private readonly IFamilyGroupService _familyGroupService;

        public OwnerLeavesFamilyViewModel(IFamilyGroupService familyGroupService)
        {
            _familyGroupService = familyGroupService;
            Localization = LocalizationService.Localized.LeaveTeam;
            
            BackCommand = new MvxAsyncCommand(OnBackAsync);
            PrimaryCommand = new MvxAsyncCommand(OnPrimaryAsync);
            SecondaryCommand = new MvxAsyncCommand(OnSecondaryAsync);
        }

        private async Task OnSecondaryAsync()
        {
            var title = Localization.DiscardDialogTitle;
            var description = Localization.DiscardDialogDescription;
            var button = Localization.DiscardDialogButton;
            if (await DialogService.ShowAlert(title, description, button, true, true))
            {
                await DiscardFamilyAsync();
            }
        }

        private async Task DiscardFamilyAsync()
        {
            var response = await HandleRequestAsync(
                Task.Run(() => _familyGroupService.CreateFamilyAsync(null)),
                generalErrorAction: ErrorAction.Alert
            );

            if (response)
            {
                AnalyticsHelper.TrackEvent("Owner left family and discarded all data");
                Messenger.Publish(new NewFamilyAssociatedMessage(this));
                // PopTo skips the member details screen and this one, landing on the list that
                // subscribes to the message.
                await NavigationService.PopTo(typeof(FamilyMembersViewModel));
            }
        }

        private Task OnPrimaryAsync()
        {
            return NavigationService.Navigate<TransferOwnershipViewModel>();
        }

        private Task OnBackAsync()
        {
            return NavigationService.Close(this);
        }
        
        public Localization.LeaveTeam Localization { get; }
        public MvxAsyncCommand BackCommand { get; }
        public MvxAsyncCommand PrimaryCommand { get; }
        public MvxAsyncCommand SecondaryCommand { get; }
    }
}
