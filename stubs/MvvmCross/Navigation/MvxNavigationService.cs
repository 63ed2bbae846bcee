// Stand-in for MvvmCross (not served by NuGet here): navigation to view models (with parameters and results) through a view presenter.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel;

        Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter>;

        Task<TResult> Navigate<TViewModel, TResult>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModelResult<TResult>;

        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter, TResult>;

        Task<bool> Navigate<TParameter>(Type viewModelType, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);

        Task<bool> Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);

        Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);

        Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default);

        Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Navigate: builds the view model through Mvx.IoCProvider (constructor injection), calls Prepare() and, for
    /// the parameter shapes, Prepare(parameter); for the result shapes attaches CloseCompletionSource; starts
    /// Initialize(); shows the view model through the presenter; then awaits Initialize (its exception comes
    /// out of Navigate). Bool shapes return what the presenter's Show returned. Result shapes then wait until
    /// the view model is closed: Close(viewModel, result) gives result, anything else (closed without a result,
    /// cancelled, failed) gives default(TResult). The bundles are ignored. A cancellation token on a result
    /// shape closes the view model with default(TResult). Every failure (also of construction) comes out in the
    /// returned task, as from an async method; the synchronous part (construct, Prepare, start of Initialize) has
    /// run when Navigate returns.
    /// </summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly IMvxViewPresenter _presenter;
        private readonly ConditionalWeakTable<IMvxViewModel, TaskCompletionSource<object>> _resultSources =
            new ConditionalWeakTable<IMvxViewModel, TaskCompletionSource<object>>();

        public MvxNavigationService(IMvxViewPresenter presenter)
        {
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
        }

        public async Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel
        {
            var viewModel = Construct(typeof(TViewModel));
            viewModel.Prepare();
            return await ShowAndInitialize(viewModel);
        }

        public async Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter>
        {
            var viewModel = (TViewModel)Construct(typeof(TViewModel));
            viewModel.Prepare();
            viewModel.Prepare(param);
            return await ShowAndInitialize(viewModel);
        }

        public async Task<TResult> Navigate<TViewModel, TResult>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModelResult<TResult>
        {
            var viewModel = (TViewModel)Construct(typeof(TViewModel));
            viewModel.Prepare();
            return await NavigateForResult<TResult>(viewModel, cancellationToken);
        }

        public async Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            var viewModel = (TViewModel)Construct(typeof(TViewModel));
            viewModel.Prepare();
            viewModel.Prepare(param);
            return await NavigateForResult<TResult>(viewModel, cancellationToken);
        }

        public async Task<bool> Navigate<TParameter>(Type viewModelType, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var viewModel = Construct(viewModelType);
            if (!(viewModel is IMvxViewModel<TParameter> withParameter))
            {
                throw new ArgumentException(
                    $"{viewModelType.FullName} does not take a parameter of type {typeof(TParameter).FullName}.",
                    nameof(viewModelType));
            }

            withParameter.Prepare();
            withParameter.Prepare(param);
            return await ShowAndInitialize(withParameter);
        }

        public async Task<bool> Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            viewModel.Prepare();
            return await ShowAndInitialize(viewModel);
        }

        public async Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            return await _presenter.Close(viewModel);
        }

        public async Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            if (!_resultSources.TryGetValue(viewModel, out var resultSource))
            {
                resultSource = viewModel.CloseCompletionSource;
            }

            // Detached first, so the view model's ViewDestroy (which cancels it) cannot win over the result.
            viewModel.CloseCompletionSource = null;

            bool closed;
            try
            {
                closed = await _presenter.Close(viewModel);
            }
            catch
            {
                viewModel.CloseCompletionSource = resultSource;
                throw;
            }

            if (!closed)
            {
                viewModel.CloseCompletionSource = resultSource;
                return false;
            }

            _resultSources.Remove(viewModel);
            resultSource?.TrySetResult(result);
            return true;
        }

        public async Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default)
        {
            if (hint == null)
            {
                throw new ArgumentNullException(nameof(hint));
            }

            return await _presenter.ChangePresentation(hint);
        }

        private static IMvxViewModel Construct(Type viewModelType)
        {
            if (viewModelType == null)
            {
                throw new ArgumentNullException(nameof(viewModelType));
            }

            if (!typeof(IMvxViewModel).IsAssignableFrom(viewModelType))
            {
                throw new ArgumentException($"{viewModelType.FullName} is not a view model.", nameof(viewModelType));
            }

            return (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(viewModelType);
        }

        private async Task<TResult> NavigateForResult<TResult>(IMvxViewModelResult<TResult> viewModel, CancellationToken cancellationToken)
        {
            // Attached before Initialize starts: the view model may close itself while Initialize is still running.
            var resultSource = new TaskCompletionSource<object>();
            viewModel.CloseCompletionSource = resultSource;
            _resultSources.AddOrUpdate(viewModel, resultSource);

            using (cancellationToken.Register(() => _ = Close(viewModel, default(TResult))))
            {
                await ShowAndInitialize(viewModel);

                try
                {
                    return (TResult)await resultSource.Task;
                }
                catch
                {
                    return default;
                }
            }
        }

        private async Task<bool> ShowAndInitialize(IMvxViewModel viewModel)
        {
            var initialize = StartInitialize(viewModel);
            var shown = await _presenter.Show(viewModel);
            await initialize;
            return shown;
        }

        private static Task StartInitialize(IMvxViewModel viewModel)
        {
            // Runs synchronously up to Initialize's first await; a synchronous throw is kept for the await in ShowAndInitialize.
            try
            {
                return viewModel.Initialize() ?? Task.CompletedTask;
            }
            catch (Exception exception)
            {
                return Task.FromException(exception);
            }
        }
    }
}
