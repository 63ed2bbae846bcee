/*
 * Holds a diaper-change row in the notebook list. It hides the helpful-vote icon and text from the
 * row layout and binds only TrackedAlready from DiaperChangeItem, once a view model is attached.
 */
using Android.Views;
using Android.Widget;
using Lucy.Core.CI.ViewModels.History;
using Lucy.Core.CI.ViewModels.Notebook;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Lucy.Droid.AndroidAdapters.ViewHolders
{
    public class NotebookDiaperChangeViewHolder : MvxRecyclerViewHolder
    {
        public NotebookDiaperChangeViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
            var helpfulIcon = itemView.FindViewById<ImageView>(Resource.Id.likeHandIcon);
            var helpfulText = itemView.FindViewById<TextView>(Resource.Id.helpdulText);

            // FindViewById returns null when this layout lacks the id, so each view is hidden only
            // if present.
            if (helpfulIcon != null)
            {
                helpfulIcon.Visibility = ViewStates.Gone;
            }

            if (helpfulText != null)
            {
                helpfulText.Visibility = ViewStates.Gone;
            }

            this.DelayBind(SetupBindings);
        }

        public bool TrackedAlready { get; set; }

        private void SetupBindings()
        {
            var set = this.CreateBindingSet<NotebookDiaperChangeViewHolder, DiaperChangeItem>();
            set.Bind(this).For(v => v.TrackedAlready).To(vm => vm.TrackedAlready);
            set.Apply();
        }
    }
}
