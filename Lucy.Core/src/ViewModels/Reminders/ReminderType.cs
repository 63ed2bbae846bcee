/*
 * Enumerates fourteen reminder kinds, covering new content, diaper states, errors, care items,
 * reports, shop, survey and news; numbering follows declaration order.
 */
namespace Lucy.Core.ViewModels.Reminders
{
    public enum ReminderType
    {
        NewToDo,
        NewNote,
        LightlyWetDiaper,
        WetDiaper,
        ConsiderChangingDiaper,
        Errors,
        SomeUrineOverdue,
        CareTeam,
        ToDo,
        UntrackedChanges,
        MonthlyReport,
        Webshop,
        Survey,
        News
    }
}
