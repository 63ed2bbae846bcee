// Stand-in for MvvmCross (not served by NuGet here): the view presenter, implemented by the platform (here the console host).
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters
{
    /// <summary>
    /// Shows and closes view models; the host implements it and hands it to MvxNavigationService.
    /// The navigation service only builds, prepares and initialises view models: the presenter owns the
    /// view lifecycle and must call it, as the platform's views would:
    /// Show: ViewAppearing() then ViewAppeared() on the shown view model (and ViewDisappeared() on the one it covers);
    /// Close: ViewDisappeared() then ViewDestroy(true) on the closed view model (a result view model cancels its
    /// CloseCompletionSource there, so its navigator gets default), and ViewAppearing()/ViewAppeared() on the one
    /// that comes back on top; ChangePresentation: handle MvxPopPresentationHint, MvxPopToRootPresentationHint and
    /// the app's own hints by closing view models in the same way. Each returns whether it did it.
    /// </summary>
    public interface IMvxViewPresenter
    {
        Task<bool> Show(IMvxViewModel viewModel);

        Task<bool> Close(IMvxViewModel viewModel);

        Task<bool> ChangePresentation(MvxPresentationHint hint);
    }
}
