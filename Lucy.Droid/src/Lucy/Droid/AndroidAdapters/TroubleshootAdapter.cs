/*
 * Lists troubleshooting entries in a RecyclerView with a synthetic header row at position 0.
 * ItemCount adds one and GetItem maps view position n to base item n - 1. The header is inflated
 * through the fragment's BindingInflate, and TroubleshootItem rows use a fresh binding context.
 * Item commands are ignored for the header, so only real items trigger them.
 */
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Lucy.Core.Common.Models;
using Lucy.Droid.Views.Help;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;
using System.Windows.Input;
using MvxRecyclerViewHolder = MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerViewHolder;
using ViewGroup = Android.Views.ViewGroup;

namespace Lucy.Droid.AndroidAdapters
{
    public class TroubleshootAdapter : MvxRecyclerAdapter
    {
        /// <summary>
        /// Used only for inflating the header and for its binding context's Context.
        /// </summary>
        private readonly TroubleshootView _fragment;
        private enum TroubleshootItemType
        {
            Header = 0,
            Item = 1
        }

        /// <summary>
        /// The one extra row is the header, so an empty ItemsSource still yields a single header
        /// row.
        /// </summary>
        public override int ItemCount => base.ItemCount + 1;

        public TroubleshootAdapter(IMvxAndroidBindingContext bindingContext, TroubleshootView fragment) : base(bindingContext)
        {
            ItemTemplateSelector = new TroubleshootTemplateSelector();
            _fragment = fragment;
        }

        /// <summary>
        /// Clicks on the header row pass a HeaderItem as the data context. Returning early keeps
        /// that placeholder from being handed to item commands.
        /// </summary>
        protected override void ExecuteCommandOnItem(ICommand command, object itemDataContext)
        {
            if (itemDataContext is HeaderItem)
            {
                return;
            }

            base.ExecuteCommandOnItem(command, itemDataContext);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewTypeIndex)
        {
            // For the header this resolves to cell_troubleshoot_header. For items it resolves to
            // ItemTemplateId.
            var layout = ItemTemplateSelector.GetItemLayoutId(viewTypeIndex);

            switch ((TroubleshootItemType)viewTypeIndex)
            {
                case TroubleshootItemType.Header:
                    // The header is inflated through the fragment, so its bindings come from the
                    // fragment, while its holder's binding context has no data context.
                    var firstInflatedView = _fragment.BindingInflate(Resource.Layout.cell_troubleshoot_header, parent, false);
                    var firstBindingContext = new MvxAndroidBindingContext(_fragment.Context, BindingContext.LayoutInflaterHolder, null);
                    return new MvxRecyclerViewHolder(firstInflatedView, firstBindingContext);
                case TroubleshootItemType.Item:
                    // Item rows get a separate binding context built from the RecyclerView's
                    // Context.
                    var secondBindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder, null);
                    var view = InflateViewForHolder(parent, layout, secondBindingContext);
                    return new MvxRecyclerViewHolder(view, secondBindingContext);
                default:
                    return base.OnCreateViewHolder(parent, layout);
            }
        }

        /// <summary>
        /// The row is classified through GetItem so that position 0 reports the Header type. For
        /// example, with three items, position 2 reports base item 1 as an Item.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            var item = GetItem(position);

            return ItemTemplateSelector.GetItemViewType(item);
        }

        public override object GetItem(int viewPosition)
        {
            // A new HeaderItem is built on each call, and the header is identified by its type
            // alone.
            if (viewPosition == 0)
            {
                return new HeaderItem();
            }

            return base.GetItem(viewPosition - 1);
        }

        private class TroubleshootTemplateSelector : IMvxTemplateSelector
        {
            public int ItemTemplateId { get; set; } = Resource.Layout.cell_troubleshoot_item;

            public int GetItemViewType(object forItemObject)
            {
                // Any object that is neither a TroubleshootItem nor a HeaderItem throws
                // ArgumentOutOfRangeException.
                return forItemObject switch
                {
                    TroubleshootItem _ => (int)TroubleshootItemType.Item,
                    HeaderItem _ => (int)TroubleshootItemType.Header,
                    _ => throw new ArgumentOutOfRangeException()
                };
            }

            public int GetItemLayoutId(int fromViewType)
            {
                // Every type other than Header maps to ItemTemplateId.
                return fromViewType == (int) TroubleshootItemType.Header ? Resource.Layout.cell_troubleshoot_header : ItemTemplateId;
            }
        }

        /// <summary>
        /// An empty marker type that lets the selector and ExecuteCommandOnItem tell the header row
        /// from real items.
        /// </summary>
        private class HeaderItem
        {
        }
    }
}
