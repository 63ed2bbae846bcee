namespace Lucy.Core.ViewModels.ToDo
{
    /// <summary>
    /// A row of the to-do list: a to-do or a section header.
    /// </summary>
    public interface IToDoListItem
    {
    }
}
