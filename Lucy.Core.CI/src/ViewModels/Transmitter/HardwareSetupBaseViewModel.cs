/*
 * Serves as the common base for the hardware setup steps. It holds the step's video URL and
 * localized texts and builds Next and Back commands, where Back closes the step and Next calls the
 * subclass's OnNext. Subclasses pass the video URL to the constructor and assign Localization in
 * their own constructor. The non-generic variant fixes the localization type to HardwareSetupBase.
 */
using System;
using System.Threading.Tasks;
using Lucy.Core.Common.Services.Localization;
using static Lucy.Core.Common.Services.Localization.Localization;
using Lucy.Core.Common.Utilities;
using Lucy.Core.Common.ViewModels;
using Lucy.Core.Common.ViewModels.Base;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Lucy.Core.CI.ViewModels.Transmitter
{
    public abstract class HardwareSetupBaseViewModel<TLocalization> : BaseViewModel
        where TLocalization : HardwareSetupBase
    {
        public string VideoUrl { get; }

        public TLocalization Localization { get; protected set; }

        public MvxAsyncCommand NextCommand { get; }

        public MvxAsyncCommand BackCommand { get; }

        /// <summary>
        /// Read by the Next command's can-execute check; a subclass that overrides it with a value
        /// that changes must call NextCommand.RaiseCanExecuteChanged for the view to follow.
        /// </summary>
        protected virtual bool CanGoNext { get; } = true;

        protected HardwareSetupBaseViewModel(string url)
        {
            VideoUrl = url;

            // The lambda reads CanGoNext on every check, so overrides apply even though the
            // command is built in this base constructor.
            NextCommand = new MvxAsyncCommand(OnNext, () => CanGoNext);
            BackCommand = new MvxAsyncCommand(OnBack);
        }

        protected async Task OnBack()
        {
            await NavigationService.Close(this);
        }

        protected abstract Task OnNext();
    }

    public abstract class HardwareSetupBaseViewModel : HardwareSetupBaseViewModel<HardwareSetupBase>
    {
        protected HardwareSetupBaseViewModel(string url)
            : base(url)
        {
        }
    }
}
