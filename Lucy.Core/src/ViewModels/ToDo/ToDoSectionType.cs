namespace Lucy.Core.ViewModels.ToDo
{
    public enum ToDoSectionType
    {
        Today,
        Upcoming,
        Done
    }
}
