/*
 * Tracks whether the app is in the foreground or background, starting in Foreground. Platform code
 * calls EnteredBackground and EnteredForeground to switch the state and log it. Overrides must
 * call the base method, or the state will not change.
 */
using Braritra.Shared.Logging;

namespace Braritra.Shared.AppState
{
    public abstract class AppStateServiceBase : IAppStateService
    {
        public AppStateServiceBase(ILogService logService)
        {
            LogService = logService;
        }

        public AppState AppState { get; private set; } = AppState.Foreground;

        protected ILogService LogService { get; }

        public virtual void EnteredBackground()
        {
            AppState = AppState.Background;
            LogService.Info("Entered BACKGROUND");
        }

        public virtual void EnteredForeground()
        {
            AppState = AppState.Foreground;
            LogService.Info("Entered FOREGROUND");
        }
    }
}
