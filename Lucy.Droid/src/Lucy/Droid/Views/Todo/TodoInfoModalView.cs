/*
 * Shows a to-do item's details as a modal dialog and keeps its look in step with the view model.
 * OnCreateView inflates the layout, caches its views and caps the dialog size. It then binds the
 * view model's Done, IsOverdue and IsLoading to this fragment's properties. The Done and IsOverdue
 * setters restyle through SetStyle, which uses the cached views, so those views must be found
 * first. DoneStatusChanged plays a 1.5 second alpha animation and closes the dialog through the
 * view model when it ends.
 */
using Android.Animation;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.Fragment.App;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.ViewModels.ToDo;
using Lucy.Droid.Common.Utils;
using Lucy.Droid.Common.Views.Base;
using Lucy.Droid.Common.Views.Custom;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Lucy.Droid.Views.Todo
{
    [MvxDialogFragmentPresentation]
    [Register(nameof(TodoInfoModalView))]
    public class TodoInfoModalView : BaseInputModalDialogFragment<TodoInfoModalViewModel>
    {
        private AvatarInitialsView _avatar;

        private ImageView _dateImage;
        private TextViewWithFont _dateText;
        private LinearLayoutMaxHeight _dialogContent;
        /// <summary>
        /// Backing field for Done; in this class it is assigned only through the property, so each
        /// change also restyles.
        /// </summary>
        private bool _done;
        private bool _doneStatusChanged;
        private bool _isOverdue;
        private Button _primaryButton;
        private FrameLayout _progressOverlay;
        private Button _secondaryButton;
        private TextView _titleText;
        private LinearLayout _todoContent;

        private TextViewWithFont _todoTitle;

        public bool Done
        {
            get => _done;
            set
            {
                _done = value;
                SetStyle();
            }
        }

        public bool DoneStatusChanged
        {
            get => _doneStatusChanged;
            set
            {
                _doneStatusChanged = value;
                // Setting this to false only stores the value; no animation runs.
                if (!_doneStatusChanged) return;
                // When Done is false, the dialog content fades from full to half opacity; when
                // true, the avatar, title and content animate to full opacity. Either way, the
                // close command runs once the animation ends.
                if (!Done)
                {
                    var anim = new AlphaAnimation(1, 0.5f);
                    anim.Duration = 1500;
                    anim.FillAfter = true;
                    anim.AnimationEnd += (sender, args) => { ViewModel?.CloseCommand?.ExecuteAsync(); };
                    _dialogContent.Animation = anim;
                    anim.Start();
                }
                else
                {
                    var animSet = new AnimatorSet();
                    animSet.PlayTogether(
                        ObjectAnimator.OfFloat(_avatar, "alpha", 1),
                        ObjectAnimator.OfFloat(_titleText, "alpha", 1),
                        ObjectAnimator.OfFloat(_todoContent, "alpha", 1));
                    animSet.SetDuration(1500);
                    animSet.AnimationEnd += (sender, args) => { ViewModel?.CloseCommand?.ExecuteAsync(); };
                    animSet.Start();
                }
            }
        }

        public bool IsLoading
        {
            // The getter always reports false; only the setter does work, driven by the binding.
            get => false;
            set
            {
                // The overlay is sized to the dialog content minus the default dialog margin on
                // both sides: content of 800px with a 24px margin gives 752px. The null checks
                // leave the height unchanged when resources or layout params are missing.
                var paramsVisible = (RelativeLayout.LayoutParams)_progressOverlay.LayoutParameters;
                if (Activity.Resources != null)
                {
                    var margin = Activity.Resources.GetDimensionPixelSize(Resource.Dimension.default_dialog_margin);
                    if (paramsVisible != null) paramsVisible.Height = _dialogContent.Height - 2 * margin;
                }

                _progressOverlay.LayoutParameters = paramsVisible;
                _progressOverlay.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public bool IsOverdue
        {
            get => _isOverdue;
            set
            {
                _isOverdue = value;
                SetStyle();
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base result is discarded; the view returned is the one inflated with binding
            // below.
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.todo_info_dialog_view, null);

            _dialogContent = view.FindViewById<LinearLayoutMaxHeight>(Resource.Id.dialog_content);
            _avatar = view.FindViewById<AvatarInitialsView>(Resource.Id.AvatarInitialsView);
            _todoTitle = view.FindViewById<TextViewWithFont>(Resource.Id.todo_title);
            _titleText = view.FindViewById<TextView>(Resource.Id.title_text);
            _todoContent = view.FindViewById<LinearLayout>(Resource.Id.todo_content);
            _primaryButton = view.FindViewById<Button>(Resource.Id.primary_button);
            _secondaryButton = view.FindViewById<Button>(Resource.Id.secondary_button);
            _progressOverlay = view.FindViewById<FrameLayout>(Resource.Id.progress_overlay);
            _dateText = view.FindViewById<TextViewWithFont>(Resource.Id.doDateText);
            _dateImage = view.FindViewById<ImageView>(Resource.Id.dateImage);

            // ActivityHelper values for the current activity cap the height and fix the width, and
            // the height wraps the content.
            if (_dialogContent != null)
            {
                _dialogContent.MaxHeight = ActivityHelper.InfoDialogHeightPixels(Activity);
                var layoutParams = new RelativeLayout.LayoutParams(ActivityHelper.InfoDialogWidthPixels(Activity), ViewGroup.LayoutParams.WrapContent);
                _dialogContent.LayoutParameters = layoutParams;
            }

            var set = this.CreateBindingSet<TodoInfoModalView, TodoInfoModalViewModel>();

            set.Bind(this).For(v => v.Done).To(vm => vm.Done);
            set.Bind(this).For(v => v.IsOverdue).To(vm => vm.IsOverdue);
            set.Bind(this).For(v => v.IsLoading).To(vm => vm.IsLoading);

            // The bindings only take effect once applied; after that, the setters receive view
            // model values.
            set.Apply();

            // Styles the freshly found views from the current field values.
            SetStyle();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // A finished item's content is shown dimmed at half opacity whenever the dialog
            // resumes.
            if (ViewModel?.Done != true) return;
            _todoContent.Alpha = 0.5f;
        }

        private void SetStyle()
        {
            // Strike-through is cleared first, so it stays only while Done is true.
            _todoTitle.PaintFlags &= ~PaintFlags.StrikeThruText;
            if (Done)
            {
                _todoTitle.PaintFlags |= PaintFlags.StrikeThruText;
                _dateText.SetTextColor(Resources.GetColor(Resource.Color.textsecondary_disabled, null));
                _dateImage.SetImageResource(Resource.Drawable.ic_calendar_black);
            }

            // This branch decides the final date color and icon in every case: red text with the
            // warning icon when overdue, otherwise the disabled color with the black calendar.
            if (IsOverdue)
            {
                _dateText.SetTextColor(Resources.GetColor(Resource.Color.textredprimary, null));
                _dateImage.SetImageResource(Resource.Drawable.ic_calendar_warningic);
            }
            else
            {
                _dateText.SetTextColor(Resources.GetColor(Resource.Color.textsecondary_disabled, null));
                _dateImage.SetImageResource(Resource.Drawable.ic_calendar_black);
            }

            if (Context.Resources != null)
            {
                // When Done, the primary button gets normal text and the secondary gets red text;
                // otherwise the primary looks disabled and the secondary uses normal text.
                _primaryButton.SetTextColor(Context.Resources.GetColor(Done ? Resource.Color.textprimary : Resource.Color.textprimary_disabled, null));
                _secondaryButton.SetTextColor(Context.Resources.GetColor(Done ? Resource.Color.textredprimary : Resource.Color.textprimary, null));
            }
        }
    }
}
