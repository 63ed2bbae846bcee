/*
 * Banner display lengths; Short is the default in ShowBanner.
 */
namespace Lucy.Core.Common.Services.Dialogs
{
    public enum ShowDuration
    {
        Short,
        Long
    }
}
