/*
 * Enumerates three home categories, numbered from zero in declaration order.
 */
namespace Lucy.Core.ViewModels.Home
{
    public enum CategoryType
    {
        ToDo,
        CareTeam,
        CareAdvice
    }
}
