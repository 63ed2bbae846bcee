/*
 * The eight intro cards; each has its own flag and dates in ILocalSettings.
 */
namespace Lucy.Core.Common.ViewModels
{
    public enum IntroCardType
    {
        CareTeam,
        ChangeIndicator,
        ToDo,
        UntrackedChanges,
        MonthlyReport,
        Webshop,
        Survey,
        News
    }
}
