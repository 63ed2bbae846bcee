/*
 * Contract for setting a status bar background from a resource id.
 */
namespace Lucy.Droid.Common.Views
{
    public interface IPresentingActivity
    {
        void SetStatusBarBackground(int resourceId);
    }
}
