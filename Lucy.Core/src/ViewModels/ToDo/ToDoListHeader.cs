/*
 * A list row that opens a section, holding its header type and display title.
 */
namespace Lucy.Core.ViewModels.ToDo
{
	public class ToDoListHeader : IToDoListItem
	{
		public ToDoListHeader(ToDoHeaderType type, string title)
		{
			Type = type;
			Title = title;
		}

		public ToDoHeaderType Type { get; }

		public string Title { get; }
	}
}
