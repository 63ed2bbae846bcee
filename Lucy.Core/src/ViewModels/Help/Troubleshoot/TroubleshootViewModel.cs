/*
 * Shows one step of a troubleshooting tree, located by a path of integer indexes passed as the
 * navigation parameter. Prepare asks the navigation service for that step and builds one item per
 * child step. Selecting an item asks the same service to navigate to that child's own path. Items
 * stays null for a step without children, and HasItems reports that case.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.ViewModels.Base;
using MvvmCross.Commands;
using MvvmCross.Logging;

namespace Lucy.Core.ViewModels.Help.Troubleshoot
{
    public class TroubleshootViewModel : BaseViewModel<List<int>>
    {
        private readonly ITroubleshootNavigationService _troubleshootNavigationService;
        private TroubleshootStep _step;

        public TroubleshootViewModel(ITroubleshootNavigationService troubleshootNavigationService)
        {
            _troubleshootNavigationService = troubleshootNavigationService;
            BackCommand = new MvxAsyncCommand(OnBack);
            ItemSelectedCommand = new MvxAsyncCommand<TroubleshootItem>(OnItemSelected);
            Localization = LocalizationService.Localized.Troubleshoot;
        }

        /// <summary>
        /// Navigation uses the child step's Path, not the item's index in this list.
        /// </summary>
        private Task OnItemSelected(TroubleshootItem item)
        {
            return _troubleshootNavigationService.NavigateToStepByPath(item.Step.Path);
        }

        public override void Prepare(List<int> parameter)
        {
            _step = _troubleshootNavigationService.GetStepForPath(parameter);
            PopulateItems();
        }

        /// <summary>
        /// Placement marks each child's position in the list. With three children the items are
        /// First, Middle, Last; with two, First and Last; with one, FirstAndLast.
        /// </summary>
        private void PopulateItems()
        {
            if (!_step.HasChildren)
                return;

            Items = new List<TroubleshootItem>();

            for (int i = 0; i < _step.Steps.Length; i++)
            {
                var subStep = _step.Steps[i];
                var placement = ItemPlacement.Middle;

                if (_step.Steps.Length == 1)
                {
                    placement = ItemPlacement.FirstAndLast;
                }
                else
                {
                    if (i == 0)
                        placement = ItemPlacement.First;
                    else if (i == _step.Steps.Length - 1)
                        placement = ItemPlacement.Last;
                }

                // Each item also receives OnItemSelected directly, the same handler behind
                // ItemSelectedCommand.
                Items.Add(new TroubleshootItem(subStep.Id, subStep.Title, placement, OnItemSelected, subStep));
            }
        }

        public MvxAsyncCommand<TroubleshootItem> ItemSelectedCommand { get; }

        public MvxAsyncCommand BackCommand { get; }

        public string Title => _step.Title;

        public string Description => _step.Description;

        public bool HasItems => _step.HasChildren;

        public IList<TroubleshootItem> Items { get; private set; }

        public Localization.Troubleshoot Localization { get; }

        private Task OnBack() => NavigationService.Close(this);
    }
}
