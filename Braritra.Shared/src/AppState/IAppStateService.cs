/*
 * A read-only view of the current app state for consumers.
 */
namespace Braritra.Shared.AppState
{
    public interface IAppStateService
    {
        AppState AppState { get; }
    }
}
