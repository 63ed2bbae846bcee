/*
 * Binds change-event rows as an MvvmCross recycler adapter and, after normal binding, dims each
 * row whose EventItem has CanDeselect false to half opacity.
 */
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using AndroidX.RecyclerView.Widget;
using Lucy.Core.CI.ViewModels;

namespace Lucy.Droid.CI.AndroidAdapters
{
    public class TrackChangeAdapter : MvxRecyclerAdapter
    {
        public TrackChangeAdapter() { }
        public TrackChangeAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext) { }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);

            var eventItem = ItemsSource.ElementAt(position) as TrackChangeViewModel.EventItem;
            // A row stays fully opaque when its item is not an EventItem or when CanDeselect is
            // true.
            holder.ItemView.Alpha = eventItem?.CanDeselect == false ? 0.5f : 1f;
        }
    }
}
