/*
 * Base for the transmitter-flow milestone screens. Each screen exposes primary and secondary async
 * commands wired to overridable handlers, a localized text set, and a TransmitterFlowProgress view
 * of the shared LucyContext. The generic variant makes the primary button navigate to its type
 * argument.
 */
using System.Threading.Tasks;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Utilities;
using Lucy.Core.Common.ViewModels.Base;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Lucy.Core.CI.ViewModels.Transmitter
{
    public abstract class MilestoneViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved from the MvvmCross IoC container when the instance is created, so LucyContext
        /// must be registered before any milestone is built.
        /// </summary>
        protected readonly LucyContext LucyContext = Mvx.IoCProvider.Resolve<LucyContext>();
        
        public TransmitterFlowProgress Progress { get; } = new TransmitterFlowProgress();

        public abstract Localization.MilestoneBase Localization { get; }

        protected MilestoneViewModel()
        {
            PrimaryCommand = new MvxAsyncCommand(OnPrimaryAsync);
            SecondaryCommand = new MvxAsyncCommand(OnSecondaryAsync);
        }
        
        protected abstract Task OnPrimaryAsync();

        protected virtual Task OnSecondaryAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Stays null unless overridden, which hides the secondary button through
        /// HasSecondaryButton.
        /// </summary>
        public virtual string SecondaryButtonText { get; } = null;
        
        public bool HasSecondaryButton => !string.IsNullOrEmpty(SecondaryButtonText);

        public MvxAsyncCommand PrimaryCommand { get; }
        public MvxAsyncCommand SecondaryCommand { get; }
    }

    /// <summary>
    /// Subclasses may still override OnPrimaryAsync, in which case T is never navigated to.
    /// </summary>
    public abstract class MilestoneViewModel<T> : MilestoneViewModel
        where T : IMvxViewModel
    {
        protected override Task OnPrimaryAsync()
        {
            return NavigationService.Navigate<T>();
        }
    }
}
