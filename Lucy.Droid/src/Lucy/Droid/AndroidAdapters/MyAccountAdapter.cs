/*
 * Lists account menu entries in a RecyclerView with a fixed header row at position 0, followed by
 * the bound MyAccountItem rows. ItemCount adds one and GetItem shifts positions, so view position
 * n shows base item n - 1. GetItemViewType classifies each row through GetItem and the selector.
 * OnCreateViewHolder then builds the header from the fragment's BindingInflate and builds item
 * rows with a fresh binding context from the parent's Context.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Lucy.Core.ViewModels.Menu.MyAccount;
using Lucy.Droid.Views.Menu.MyAccount;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using MvvmCross.Droid.Support.V7.RecyclerView.Model;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;

namespace Lucy.Droid.AndroidAdapters
{
    public class MyAccountAdapter : MvxRecyclerAdapter
    {
        public enum MyAccountListType
        {
            Header = 0,
            Item = 1
        }

        /// <summary>
        /// Used only to inflate the header, so header bindings resolve through the fragment.
        /// </summary>
        private readonly MyAccountView _fragment;

        /// <summary>
        /// This counts the synthetic header row. An empty source still shows one row.
        /// </summary>
        public override int ItemCount => base.ItemCount + 1;

        public MyAccountAdapter(IMvxAndroidBindingContext bindingContext, MyAccountView fragment) : base(bindingContext)
        {
            ItemTemplateSelector = new MyAccountTemplateSelector();
            _fragment = fragment;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewTypeIndex)
        {
            // For the header type this resolves to cell_my_account_header. For items it resolves
            // to ItemTemplateId.
            var layout = ItemTemplateSelector.GetItemLayoutId(viewTypeIndex);

            switch ((MyAccountListType) viewTypeIndex)
            {
                case MyAccountListType.Header:
                    // The header is inflated through the fragment rather than
                    // InflateViewForHolder, so its bindings come from the fragment.
                    var firstInflatedView = _fragment.BindingInflate(Resource.Layout.cell_my_account_header, parent, false);
                    var firstBindingContext = new MvxAndroidBindingContext(_fragment.Context, BindingContext.LayoutInflaterHolder, null);
                    return new MvxRecyclerViewHolder(firstInflatedView, firstBindingContext);
                case MyAccountListType.Item:
                    var secondBindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder, null);
                    var view = InflateViewForHolder(parent, layout, secondBindingContext);

                    return new MvxRecyclerViewHolder(view, secondBindingContext);
                default:
                    return base.OnCreateViewHolder(parent, layout);
            }
        }

        /// <summary>
        /// This is overridden so position 0 resolves to HeaderItem before the selector runs.
        /// Without it, the header would never get its own view type.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            var item = GetItem(position);

            return ItemTemplateSelector.GetItemViewType(item);
        }

        public override object GetItem(int viewPosition)
        {
            // A new HeaderItem is returned on every call, and the selector only checks its type.
            // For example, position 3 returns base item 2.
            if (viewPosition == 0)
            {
                return new HeaderItem();
            }

            return base.GetItem(viewPosition - 1);
        }

        internal class HeaderItem
        {

        }

        public class MyAccountTemplateSelector : IMvxTemplateSelector
        {
            public int ItemTemplateId { get; set; } = Resource.Layout.cell_my_account_item;

            /// <summary>
            /// Any item that is not a HeaderItem or MyAccountItem throws, so ItemsSource must hold
            /// only MyAccountItem.
            /// </summary>
            public int GetItemViewType(object forItemObject)
            {
                return forItemObject switch
                {
                    HeaderItem _ => (int)MyAccountListType.Header,
                    MyAccountItem _ => (int)MyAccountListType.Item,
                    _ => throw new ArgumentOutOfRangeException()
                };
            }

            /// <summary>
            /// Every non-header type falls back to ItemTemplateId.
            /// </summary>
            public int GetItemLayoutId(int fromViewType)
            {
                return fromViewType == (int) MyAccountListType.Header
                    ? Resource.Layout.cell_my_account_header
                    : ItemTemplateId;
            }
        }
    }
}
