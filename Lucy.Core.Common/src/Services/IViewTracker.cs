using Lucy.Core.Common.ViewModels.Base;
using MvvmCross.ViewModels;

namespace Lucy.Core.Common.Services
{
    /// <summary>
    /// Knows which screen the user looks at.
    /// </summary>
    public interface IViewTracker
    {
        /// <summary>
        /// Typed as IMvxViewModel, though the setter accepts only a BaseViewModel.
        /// </summary>
        IMvxViewModel CurrentViewModel { get; }

        void SetCurrentViewModel(BaseViewModel viewModel);
    }
}
