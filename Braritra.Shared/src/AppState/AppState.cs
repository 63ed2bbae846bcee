/*
 * The two lifecycle states the app can be in.
 */
namespace Braritra.Shared.AppState
{
    public enum AppState
    {
        Foreground = 0,
        Background
    }
}
