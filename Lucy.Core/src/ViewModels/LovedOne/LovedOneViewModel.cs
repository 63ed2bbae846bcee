/*
 * Shows the loved one's name, about text and photo. It fills them first from the copy cached in
 * LucyContext, then from a fresh service fetch that also refreshes that cache. Back pops to the
 * navigation root, and edit opens the edit screen.
 */
using Lucy.Core.CI;
using Lucy.Core.Common.Models.LovedOne;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Utilities;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Services.LucyApi;
using MvvmCross.Commands;
using System;
using System.Threading.Tasks;

namespace Lucy.Core.ViewModels.LovedOne
{
    public class LovedOneViewModel : BaseViewModel
    {
        private readonly LucyContext _lucyContext;
        private readonly ILovedOneService _lovedOneService;
        private LovedOneModel _lovedOne;

        public LovedOneViewModel(
            LucyContext lucyContext,
            ILovedOneService lovedOneService)
        {
            _lucyContext = lucyContext;
            _lovedOneService = lovedOneService;

            Localization = LocalizationService.Localized.LovedOne;

            BackCommand = new MvxAsyncCommand(() => NavigationService.PopToRoot());
            EditCommand = new MvxAsyncCommand(() => NavigationService.Navigate<EditLovedOneViewModel>());
        }

        public Localization.LovedOne Localization { get; }

        public string Name => _lovedOne?.Name;

        public string About => _lovedOne?.About;

        public byte[] Photo => _lovedOne?.Photo;

        public MvxAsyncCommand BackCommand { get; }

        public MvxAsyncCommand EditCommand { get; }

        public async override void ViewAppearing()
        {
            base.ViewAppearing();

            // The cached value comes first so it remains if the fetch fails. The three property
            // notifications are raised only after the fetch is awaited, so bindings see the final
            // value.
            _lovedOne = _lucyContext.LovedOne;
            await RetrieveLovedOneAsync();

            await RaisePropertyChanged(nameof(Name));
            await RaisePropertyChanged(nameof(About));
            await RaisePropertyChanged(nameof(Photo));
        }

        private async Task RetrieveLovedOneAsync()
        {
            IsLoading = true;

            // On failure, _lovedOne and the context keep their previous values, and the error is
            // handled after loading ends.
            var lovedOneResult = await _lovedOneService.GetLovedOneAsync();

            if (lovedOneResult.IsSuccessful)
            {
                _lovedOne = lovedOneResult.Value;
                _lucyContext.LovedOne = _lovedOne;
            }

            IsLoading = false;

            await HandleRequestError(lovedOneResult.Error);
        }
    }
}
