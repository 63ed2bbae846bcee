// Stand-in for MvvmCross (not served by NuGet here): view model interfaces and the MvxViewModel base with its lifecycle.
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// A view model. The navigation service builds it and calls Prepare() (then Prepare(parameter) for
    /// IMvxViewModel&lt;TParameter&gt;) and Initialize(). The view presenter (the host playing the platform)
    /// calls the view lifecycle methods: ViewAppearing and ViewAppeared when it shows the view model,
    /// ViewDisappeared when another view covers it or it goes away, and ViewDestroy(true) when it closes it.
    /// </summary>
    public interface IMvxViewModel
    {
        void Prepare();

        Task Initialize();

        void ViewAppearing();

        void ViewAppeared();

        void ViewDisappeared();

        void ViewDestroy(bool viewFinishing = true);
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    /// <summary>
    /// A view model that returns a result to its navigator. The navigation service sets CloseCompletionSource
    /// before Initialize runs; Close(viewModel, result) completes it; cancelling it gives the navigator default(TResult).
    /// </summary>
    public interface IMvxViewModelResult<TResult> : IMvxViewModel
    {
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    public interface IMvxViewModel<TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
    {
    }

    /// <summary>Optional navigation bundle. Accepted by the Navigate shapes and not used (the core never passes one).</summary>
    public interface IMvxBundle
    {
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void Prepare()
        {
        }

        public virtual Task Initialize()
        {
            return Task.FromResult(true);
        }

        public virtual void ViewAppearing()
        {
        }

        public virtual void ViewAppeared()
        {
        }

        public virtual void ViewDisappeared()
        {
        }

        public virtual void ViewDestroy(bool viewFinishing = true)
        {
        }
    }
}
