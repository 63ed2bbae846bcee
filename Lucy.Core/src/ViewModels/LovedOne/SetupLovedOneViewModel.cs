/*
 * Entry screen for setting up a loved one: continue opens the edit screen, back closes this view
 * model, and the texts come from the loved-one localization section.
 */
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.ViewModels.Base;
using MvvmCross.Commands;

namespace Lucy.Core.ViewModels.LovedOne
{
    public class SetupLovedOneViewModel : BaseViewModel
    {
        public SetupLovedOneViewModel()
        {
            Localization = LocalizationService.Localized.LovedOne;

            ContinueCommand = new MvxAsyncCommand(() => NavigationService.Navigate<EditLovedOneViewModel>());
            BackCommand = new MvxAsyncCommand(() => NavigationService.Close(this));
        }

        public Localization.LovedOne Localization { get; }

        public MvxAsyncCommand ContinueCommand { get; }

        public MvxAsyncCommand BackCommand { get; }
    }
}
