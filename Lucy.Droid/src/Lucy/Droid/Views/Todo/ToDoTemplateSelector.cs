using System;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using Lucy.Droid.Views.Todo;
using Lucy.Core.ViewModels.ToDo;

namespace Lucy.Droid.Views.Todo
{
    public class ToDoTemplateSelector : IMvxTemplateSelector
    {
        public int GetItemViewType(object forItemObject)
        {
            // Any other item type throws ArgumentOutOfRangeException.
            return forItemObject switch
            {
                ToDoListItem _ => (int) ToDoAdapter.ToDoItemType.ToDo,
                ToDoListHeader _ => (int) ToDoAdapter.ToDoItemType.Header,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        public int GetItemLayoutId(int fromViewType)
        {
            return fromViewType switch
            {
                (int) ToDoAdapter.ToDoItemType.Header => Resource.Layout.todo_list_item_header,
                _ => ItemTemplateId,
            };
        }

        public int ItemTemplateId { get; set; } = Resource.Layout.todo_list_item_vertical;
    }
}
