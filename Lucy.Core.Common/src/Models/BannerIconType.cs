/*
 * Icons a banner can show; Checkbox is the default in ShowBanner.
 */
namespace Lucy.Core.Common.Models
{
    public enum BannerIconType
    {
        Checkbox,
        Note,
        ToDo,
        TrackChange
    }
}
