/*
 * Counts started activities so the shared app state service learns when the app enters the
 * foreground or background. ActivityStarted and ActivityStopped must be called in pairs. The first
 * start raises EnteredForeground. The last stop cancels any visible toast and then raises
 * EnteredBackground.
 */
using Lucy.Core.Services.LucyApi;
using MvvmCross.Plugin.Messenger;
using Braritra.Shared.Logging;
using Lucy.Core.Common.Services.Dialogs;
using Lucy.Core.Services.Misc;

namespace Lucy.Droid.Common.Services
{
    public class AndroidAppStateService : AppStateService
    {
        /// <summary>
        /// Number of activities started and not yet stopped; events fire only on the 0 to 1 and 1
        /// to 0 transitions.
        /// </summary>
        private int _activityCount;

        public AndroidAppStateService(IMvxMessenger messenger, ILogService logService, IFamilyGroupService familyGroupService) : base(logService, messenger, familyGroupService)
        {
        }

        internal void ActivityStarted()
        {
            _activityCount++;
            if (_activityCount == 1)
            {
                EnteredForeground();
            }
        }

        internal void ActivityStopped()
        {
            _activityCount--;
            if (_activityCount == 0)
            {
                CancelVisibleToast();
                EnteredBackground();
            }
        }

        /// <summary>
        /// Does nothing unless the resolved dialog service is the Android implementation.
        /// </summary>
        private void CancelVisibleToast()
        {
            (MvvmCross.Mvx.IoCProvider.Resolve<IDialogService>() as AndroidDialogService)?.CancelToast();
        }
    }
}
