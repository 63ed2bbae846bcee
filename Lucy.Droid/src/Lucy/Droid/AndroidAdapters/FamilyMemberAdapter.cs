/*
 * Shows family sections in a RecyclerView as one flat list, with each section's header row
 * followed by its member and invitation rows. ItemCount and GetItem both flatten ItemsSource the
 * same way, so row positions line up. The nested selector maps each row object to a view type and
 * each view type to a layout. When a header is bound, the adapter collapses it to zero size if its
 * section is not visible.
 */
using System;
using System.Linq;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Lucy.Core.ViewModels.Family;
using MvvmCross.Binding.Extensions;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using MvvmCross.Droid.Support.V7.RecyclerView.Model;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using ViewGroup = Android.Views.ViewGroup;

namespace Lucy.Droid.AndroidAdapters
{
    public class FamilyMemberAdapter : MvxRecyclerAdapter
    {
        /// <summary>
        /// The numeric values are shared by GetItemViewType and GetItemLayoutId, so both switches
        /// must change together.
        /// </summary>
        public enum FamilyMemberListType
        {
            Header = 0,
            Member = 1,
            Invitation = 2
        }

        /// <summary>
        /// Each section counts as its items plus one header row. For example, sections with 3 and 2
        /// items give 4 + 5 = 9. A section whose Items is null yields a null term, which Sum skips,
        /// and a null ItemsSource gives 0.
        /// </summary>
        public override int ItemCount => ItemsSource?.Cast<FamilyMembersSection>().Sum(t =>  t.Items?.Count() + 1) ?? 0;

        public FamilyMemberAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
            ItemTemplateSelector = new FamilyMemberTemplateSelector();
        }

        public override object GetItem(int viewPosition)
        {
            // Flattens to section, its items, next section, and so on. With sections of 3 and 2
            // items, position 4 is the second section and position 5 is its first item.
            var enumeratedSource = ItemsSource?.Cast<FamilyMembersSection>()
                .SelectMany(t => t.Items?.Cast<object>().Prepend(t));

            // Past the end of the flattened list, it falls back to indexing ItemsSource directly,
            // or returns 0 if that is also too short.
            if (enumeratedSource.Count() <= viewPosition)
            {
                return ItemsSource.Count() <= viewPosition ? 0 : ItemsSource.ElementAt(viewPosition);
            }

            return enumeratedSource?.ElementAt(viewPosition);
        }

        protected override void OnMvxViewHolderBound(MvxViewHolderBoundEventArgs obj)
        {
            base.OnMvxViewHolderBound(obj);

            if (!(obj.DataContext is FamilyMembersSection section))
            {
                return;
            }

            // Only section headers are resized. A hidden section's header gets width and height 0,
            // and a visible one fills the parent's width and wraps its content's height.
            var height = section.Visible ? ViewGroup.LayoutParams.WrapContent : 0;
            var width = section.Visible ? ViewGroup.LayoutParams.MatchParent : 0;

            obj.Holder.ItemView.LayoutParameters = new RecyclerView.LayoutParams(width ,height);
        }
        
        public class FamilyMemberTemplateSelector : IMvxTemplateSelector
        {
            public int ItemTemplateId { get; set; } = Resource.Layout.family_member_item;
            public int GetItemViewType(object forItemObject)
            {
                // Any object other than the three row types throws, so ItemsSource must hold only
                // sections whose items are members or invitations.
                return forItemObject switch
                {
                    FamilyMembersSection _ => (int) FamilyMemberListType.Header,
                    FamilyMemberItem _ => (int) FamilyMemberListType.Member,
                    PendingInvitationItem _ => (int) FamilyMemberListType.Invitation,
                    _ => throw new ArgumentOutOfRangeException()
                };
            }

            public int GetItemLayoutId(int fromViewType)
            {
                return fromViewType switch
                {
                    (int) FamilyMemberListType.Header => Resource.Layout.cell_family_member_header,
                    (int) FamilyMemberListType.Member => Resource.Layout.family_member_item,
                    (int) FamilyMemberListType.Invitation => Resource.Layout.family_member_invitation_item,
                    _ => throw new ArgumentOutOfRangeException()
                };
            }
        }
    }
}
