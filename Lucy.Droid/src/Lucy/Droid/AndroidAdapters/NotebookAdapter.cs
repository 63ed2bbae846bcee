/*
 * Shows notebook sections and notes in one RecyclerView whose ItemsSource already mixes
 * NotebookSection and NoteItem entries, so there is no position shifting. The selector maps
 * sections to the header layout and notes to ItemTemplateId. Note rows get a NoteViewHolder, and
 * header rows are left to the base adapter. After every collection change the base refresh runs
 * first, then DataSetChangedAction.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Lucy.Core.ViewModels.Notebook.Items;
using Lucy.Droid.AndroidAdapters.ViewHolders;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;
using System.Collections.Specialized;

namespace Lucy.Droid.AndroidAdapters
{
    public class NotebookAdapter : MvxRecyclerAdapter
    {
        private enum NotebookType
        {
            Header = 0,
            Note = 1
        }

        /// <summary>
        /// An optional callback that runs after the base adapter has processed a collection change,
        /// so the new items are already visible to it.
        /// </summary>
        public Action DataSetChangedAction { get; set; }

        public NotebookAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
            ItemTemplateSelector = new NotebookTemplateSelector();
        }

        public override void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            base.NotifyDataSetChanged(e);
            DataSetChangedAction?.Invoke();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewTypeIndex)
        {
            // Each holder gets its own binding context with no data context. The data context is
            // assigned when the row is bound.
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder, null);

            var layout = ItemTemplateSelector.GetItemLayoutId(viewTypeIndex);
            var view = InflateViewForHolder(parent, layout, bindingContext);

            // Only notes get the custom NoteViewHolder. Headers fall through to the base adapter,
            // which creates its own holder.
            switch ((NotebookType)viewTypeIndex)
            {
                case NotebookType.Note:
                    return new NoteViewHolder(view, bindingContext);
                default:
                    return base.OnCreateViewHolder(parent, viewTypeIndex);
            }
        }

        public override int GetItemViewType(int position)
        {
            var item = GetItem(position);

            return ItemTemplateSelector.GetItemViewType(item);
        }

        public class NotebookTemplateSelector : IMvxTemplateSelector
        {
            public int ItemTemplateId { get; set; } = Resource.Layout.cell_notebook_item;

            public int GetItemViewType(object forItemObject)
            {
                // Any other item type throws, so ItemsSource must contain only sections and notes.
                return forItemObject switch
                {
                    NotebookSection _ => (int)NotebookType.Header,
                    NoteItem _ => (int)NotebookType.Note,
                    _ => throw new ArgumentOutOfRangeException()
                };
            }

            /// <summary>
            /// Any type other than Header resolves to ItemTemplateId, the note layout.
            /// </summary>
            public int GetItemLayoutId(int fromViewType)
            {
                return fromViewType == (int) NotebookType.Header
                    ? Resource.Layout.cell_notebook_header
                    : ItemTemplateId;
            }
        }
    }
}
