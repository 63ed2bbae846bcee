/*
 * Base for paged screens: subclasses fill PresentedViewModels with the pages and implement OnDone,
 * which DoneCommand runs.
 */
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Lucy.Core.Common.ViewModels.Base
{
    public abstract class BasePagerViewModel : BaseViewModel
    {
        public MvxAsyncCommand DoneCommand { get; }
        public MvxViewModel[] PresentedViewModels { get; protected set; }

        protected BasePagerViewModel()
        {
            DoneCommand = new MvxAsyncCommand(OnDone);
        }

        protected abstract Task OnDone();
    }
}
