/*
 * Help list screen whose rows come from the subclass through PrepareItems. Items is built once, in
 * Initialize. Selecting a row runs that row's own tap command, and Back closes the screen.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using static Lucy.Core.Common.Services.Localization.Localization;
using Lucy.Core.Common.ViewModels.Base;

using MvvmCross.Commands;

namespace Lucy.Core.Common.ViewModels.Help
{
    public abstract class HelpDetailViewModel : BaseViewModel
    {
        protected HelpDetailViewModel()
        {
            BackCommand = new MvxAsyncCommand(() => NavigationService.Close(this));
            ItemSelectedCommand = new MvxAsyncCommand<HelpItem>(OnItemSelectedAsync);
        }

        public abstract HelpDetail Localization { get; }

        protected abstract IList<HelpItem> PrepareItems();

        public IList<HelpItem> Items { get; private set; }
        public MvxAsyncCommand BackCommand { get; }
        public MvxAsyncCommand<HelpItem> ItemSelectedCommand { get; }

        public override Task Initialize()
        {
            // Items is filled before base initialization so it is ready when the view binds.
            Items = PrepareItems();

            return base.Initialize();
        }

        Task OnItemSelectedAsync(HelpItem item) => item.ItemTapCommand.ExecuteAsync();
    }
}
