/*
 * Feeds a help question-and-answer ExpandableListView through MvvmCross, with an extra header
 * group placed before the real groups. Count and GetRawGroup shift group positions by one, so
 * position 0 is a HeaderItem and position n maps to base group n - 1. GetGroupView renders that
 * header from HeaderTemplateId, bound to the fragment's DataContext. Other groups bind through
 * GroupTemplateId and have their arrow icons set from the expanded state.
 */
using Android.Content;
using AndroidX.Core.Content.Resources;
using Android.Views;
using Android.Widget;
using Lucy.Droid.Views.Help;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Lucy.Droid.AndroidAdapters
{
    public class LucyQAExpandableListViewAdapter : MvxExpandableListAdapter
    {
        /// <summary>
        /// Supplies the BindingInflate call and DataContext for the header group.
        /// </summary>
        private readonly QuestionsAnswersView _fragment;

        /// <summary>
        /// This must be set before the header group is first drawn, because both header inflation
        /// and the MvxListItemView use it.
        /// </summary>
        public int HeaderTemplateId { get; set; }

        public LucyQAExpandableListViewAdapter(Context context, IMvxAndroidBindingContext bindingContext, QuestionsAnswersView fragment) : base(context, bindingContext)
        {
            _fragment = fragment;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            var item = GetRawItem(groupPosition, childPosition);

            return this.GetBindableView(convertView, item, parent, ItemTemplateId);
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            var item = GetRawGroup(groupPosition);

            // GetRawGroup returns a new HeaderItem on every call, so the header is recognised by
            // its type, not by reference.
            if (item.GetType() == typeof(HeaderItem))
            {
                // A recycled view whose item_text already has text is taken to be a bound header
                // and is returned as is. Any other view, including null, causes a fresh header to
                // be inflated.
                if (!string.IsNullOrEmpty(convertView?.FindViewById<TextView>(Resource.Id.item_text)?.Text))
                {
                    return convertView;
                }

                var inflatedView = _fragment.BindingInflate(HeaderTemplateId, null);
                var result = new MvxListItemView(inflatedView.Context, BindingContext.LayoutInflaterHolder, _fragment.DataContext, parent, HeaderTemplateId);
                // Storing the MvxListItemView in the Tag keeps the wrapper reachable from the
                // returned view.
                result.Content.Tag = result;

                return result.Content;
            }

            var view = convertView;

            if (view != null)
            {
                var expandArrow = view.FindViewById<View>(Resource.Id.expanded_arrow);
                var arrow = view.FindViewById<ImageView>(Resource.Id.group_arrow);

                // A recycled view without both arrow views, such as a header, gets no arrow
                // changes and is bound straight away.
                if (expandArrow == null || arrow == null)
                {
                    return this.GetBindableView(view, item, parent, GroupTemplateId);
                }

                // The expanded state shows the up arrow and hides expanded_arrow, and the
                // collapsed state reverses both. A view created fresh (convertView null) skips
                // this step and keeps its layout's defaults.
                if (isExpanded)
                {
                    expandArrow.Visibility = ViewStates.Gone;
                    arrow.Background = ResourcesCompat.GetDrawable(convertView.Resources, Resource.Drawable.arrow_up, null);
                }
                else
                {
                    expandArrow.Visibility = ViewStates.Visible;
                    arrow.Background = ResourcesCompat.GetDrawable(convertView.Resources, Resource.Drawable.arrow_down, null);
                }
            }

            return this.GetBindableView(view, item, parent, GroupTemplateId);
        }

        /// <summary>
        /// The extra one is the header group returned for position 0.
        /// </summary>
        public override int Count => base.Count + 1;

        public override object GetRawGroup(int groupPosition)
        {
            if (groupPosition == 0)
            {
                return new HeaderItem();
            }

            return base.GetRawGroup(groupPosition - 1);
        }

        internal class HeaderItem
        {
        }
    }
}
