/*
 * Read-only view of LucyContext flags for the milestone screens; each property reads the context
 * on every access, so it reflects the current state rather than a snapshot.
 */
using MvvmCross;

namespace Lucy.Core.CI.ViewModels.Transmitter
{
    public class TransmitterFlowProgress
    {
        private readonly LucyContext _lucyContext;

        public TransmitterFlowProgress()
        {
            _lucyContext = Mvx.IoCProvider.Resolve<LucyContext>();
        }

        /// <summary>
        /// Maps to ChangeIndicatorAvailable, not to a separate registration flag.
        /// </summary>
        public bool CodeRegistered => _lucyContext.ChangeIndicatorAvailable;
        public bool TransmitterConnected => _lucyContext.CiFlowCompleted;

        public bool IsSettingUpChangeIndicator => _lucyContext.IsSettingUpChangeIndicator;
    }
}
