/*
 * Shows a note row in a recycler list for a NoteItem. The text is collapsed to two lines, with a
 * button to expand or collapse it, and a thumb icon shows whether the note is upvoted. DelayBind
 * postpones the bindings until a view model is attached. Setting Text registers a pre-draw
 * listener. Once the TextView has a layout, the listener measures whether the text overflows and
 * writes CanExpand back onto the NoteItem. A button click animates the line limit, then flips
 * IsExpanded, and the two-way binding carries that change to the view model.
 */
using System;
using Android.Animation;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Lucy.Droid.Common.Utils;
using Lucy.Core.ViewModels.Notebook.Items;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Lucy.Droid.AndroidAdapters.ViewHolders
{
    public class NoteViewHolder : MvxRecyclerViewHolder, ViewTreeObserver.IOnPreDrawListener
    {
        /// <summary>
        /// Line count while collapsed; 1000 serves throughout as the practically unbounded expanded
        /// limit.
        /// </summary>
        private const int MaxLinesValue = 2;
        private readonly TextView _description;
        private readonly ImageView _likeHand;

        private readonly Button _seeMore;
        private bool _isExpanded;
        private bool isUpvoted;

        public NoteViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
            _likeHand = itemView.FindViewById<ImageView>(Resource.Id.likeHandIcon);
            _seeMore = itemView.FindViewById<Button>(Resource.Id.expandButton);
            _description = itemView.FindViewById<TextView>(Resource.Id.ItemDescription);

            _seeMore.Click += OnSeeMore;

            this.DelayBind(SetupBindings);
        }

        /// <summary>
        /// Raised on every assignment of IsExpanded, even an unchanged value, so the two-way
        /// binding can see toggles made by the view.
        /// </summary>
        public event EventHandler IsExpandedChanged;

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                IsExpandedChanged?.Invoke(this, EventArgs.Empty);
                _description.SetMaxLines(_isExpanded ? 1000 : MaxLinesValue);
            }
        }

        public bool IsUpvoted
        {
            get => isUpvoted;
            set
            {
                isUpvoted = value;
                _likeHand.SetImageDrawable(ContextCompat.GetDrawable(Application.Context, !isUpvoted 
                    ? Resource.Drawable.ic_thumb_up_grey
                    : Resource.Drawable.ic_thumb_up_green));
            }
        }

        /// <summary>
        /// Write-only trigger whose getter always returns false. Setting true re-measures the
        /// button and collapses the text; setting false is ignored.
        /// </summary>
        public bool NeedsUpdate
        {
            get => false;
            set
            {
                if (!value) return;
                SetButtonVisibility();
                IsExpanded = false;
            }
        }

        public string Text
        {
            get => _description.Text;
            set
            {
                // The listener is added before the text changes so the next pre-draw after
                // relayout re-checks overflow. OnPreDraw removes it once a layout exists.
                _description.ViewTreeObserver.AddOnPreDrawListener(this);
                _description.SetText(value, TextView.BufferType.Normal);
            }
        }

        public bool OnPreDraw()
        {
            // A null Layout means the text is not measured yet, so the listener stays for the next
            // pass; returning true still lets drawing continue.
            if (_description.Layout == null)
            {
                return true;
            }

            SetButtonVisibility();
            _description.ViewTreeObserver.RemoveOnPreDrawListener(this);

            return true;
        }

        private void OnSeeMore(object sender, EventArgs e)
        {
            // Example: when collapsed, the animation runs from 2 to 1000 lines over 200 ms, and
            // each frame applies the current value as the max lines.
            var initialValue = IsExpanded ? 1000 : MaxLinesValue;
            var toValue = IsExpanded ? MaxLinesValue : 1000;

            var animator = ValueAnimator.OfInt(initialValue,toValue);
            animator.SetDuration(200);

            animator.Update += (o, args) => _description.SetMaxLines((int)args.Animation.AnimatedValue);
            // The title is set for the new state before IsExpanded flips; the setter then fixes
            // the final max lines and raises IsExpandedChanged.
            animator.AnimationEnd += (o, args) =>
            {
                SetButtonTitle(!IsExpanded);
                IsExpanded = !IsExpanded;
            };

            animator.Start();
        }

        private void SetButtonTitle(bool expanded)
        {
            var noteItem = DataContext as NoteItem;
            // false shows SeeMore and true shows SeeLess; a missing item or localization gives
            // null text.
            _seeMore.SetText(!expanded ? noteItem?.Localization?.SeeMore : noteItem?.Localization?.SeeLess,
                TextView.BufferType.Normal);
        }

        private void SetButtonVisibility()
        {
            if (!(DataContext is NoteItem noteItem)) return;

            // Expandable if the text is already shown beyond two lines or the IsEllipsized check
            // holds at the current limit.
            noteItem.CanExpand = _description.MaxLines > MaxLinesValue || _description.IsEllipsized();
            // The title follows the view model's IsExpanded, not this holder's field.
            SetButtonTitle(noteItem.IsExpanded);
        }

        private void SetupBindings()
        {
            var set = this.CreateBindingSet<NoteViewHolder, NoteItem>();
            set.Bind(this).For(v => v.IsUpvoted).To(vm => vm.IsUpvoted);
            set.Bind(this).For(v => v.Text).To(vm => vm.Text);
            // TwoWay so toggles from OnSeeMore reach NoteItem.IsExpanded, while NeedsUpdate and
            // Text only flow to the view.
            set.Bind(this).For(v => v.IsExpanded).To(vm => vm.IsExpanded).TwoWay();
            set.Bind(this).For(v => v.NeedsUpdate).To(vm => vm.NeedsUpdate);
            set.Apply();
        }
    }
}
