/*
 * Remembers the most recent view model that is neither the tabs root nor modally presented,
 * holding it weakly so that tracking never keeps it alive. CurrentViewModel returns null once it
 * has been collected or if none has been set.
 */
using System;
using Lucy.Core.Common.Services;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.ViewModels;
using MvvmCross.ViewModels;

namespace Lucy.Core.Services
{
    public class ViewTracker : IViewTracker
    {
        public IMvxViewModel CurrentViewModel
        {
            get => _currentViewModel.TryGetTarget(out var viewModel) ? viewModel : null;
        }

        public void SetCurrentViewModel(BaseViewModel viewModel)
        {
            // viewModel must not be null, because ModalPresentation is read from it.
            if (!(viewModel is TabsRootViewModel) && !viewModel.ModalPresentation)
            {
                _currentViewModel.SetTarget(viewModel);
            }
        }

        private readonly WeakReference<IMvxViewModel> _currentViewModel = new WeakReference<IMvxViewModel>(null);

    }
}
