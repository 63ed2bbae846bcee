/*
 * Enumerates three to-do header kinds: today, upcoming and done.
 */
namespace Lucy.Core.ViewModels.ToDo
{
    public enum ToDoHeaderType
    {
        Today,
        Upcoming,
        Done
    }
}
