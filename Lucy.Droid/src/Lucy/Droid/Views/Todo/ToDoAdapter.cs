using Android.Views;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Lucy.Droid.Views.Todo
{
    public class ToDoAdapter : MvxRecyclerAdapter
    {
        public ToDoAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
            ItemTemplateSelector = new ToDoTemplateSelector();
        }

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewTypeIndex)
        {
            var context = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            var itemId = ItemTemplateSelector.GetItemLayoutId(viewTypeIndex);
            var view = InflateViewForHolder(parent, itemId, context);
            var itemType = (ToDoItemType)viewTypeIndex;

            return itemType switch
            {
                ToDoItemType.ToDo => new ToDoViewHolder(view, context),
                _ => base.OnCreateViewHolder(parent, viewTypeIndex),
            };
        }

        public override int GetItemViewType(int position)
        {
            var item = GetItem(position);
            return ItemTemplateSelector.GetItemViewType(item);
        }

        public override void NotifyDataSetChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The change-specific notification is followed by a full refresh, so every bound row
            // redraws.
            base.NotifyDataSetChanged(e);
            base.NotifyDataSetChanged();
        }

        public enum ToDoItemType
        {
            ToDo,
            Header,
        }
    }
}
