/*
 * Presents a modal dialog for recording a change. It shows a checkbox list of events, date and
 * time fields that edit the view model's ChangeDateUtc, and a length-limited comment box.
 * OnCreateView inflates the layout, looks up the date and time views, wires click handlers, and
 * binds both the adapter and the CanChangeDate property to the view model. The CanChangeDate
 * setter restyles both fields and enables or disables them. The picker callbacks DateSelected and
 * TimeSelected rebuild a local time from the picked parts and store it as UTC, and OnDestroy
 * removes the click handlers that OnCreateView added.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Format;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using Lucy.Core.CI.ViewModels;
using Lucy.Core.Common.Utilities;
using Lucy.Droid.CI.AndroidAdapters;
using Lucy.Droid.Common.Utils;
using Lucy.Droid.Common.Views.Base;
using Lucy.Droid.Common.Views.Custom;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AndroidX.Fragment.App;

namespace Lucy.Droid.CI.Views.Add
{
    [MvxDialogFragmentPresentation]
    [Register(nameof(TrackChangeView))]
    public class TrackChangeView : BaseInputModalDialogFragment<TrackChangeViewModel>
    {
        private Button _actionButton;
        private bool _canChangeDate;
        private ImageView _dateChevron;
        private View _dateContent;
        private ImageView _dateIcon;
        private TextViewWithFont _dateText;
        private EditText _editText;
        private ImageView _timeChevron;
        private View _timeContent;
        private ImageView _timeIcon;
        private TextViewWithFont _timeText;

        /// <summary>
        /// Bound from the view model. When false, both fields turn light grey, lose their chevrons
        /// and border, and are disabled, so their click handlers no longer open pickers.
        /// </summary>
        public bool CanChangeDate
        {
            get => _canChangeDate;
            set
            {
                _canChangeDate = value;
                var colorRes = _canChangeDate ? Resource.Color.buttons_blue : Resource.Color.light_grey_color;
                var colorStateList = ColorStateList.ValueOf(Resources.GetColor(colorRes, null));
                ImageViewCompat.SetImageTintList(_timeIcon, colorStateList);
                _timeText.SetTextColor(colorStateList);
                ImageViewCompat.SetImageTintList(_dateIcon, colorStateList);
                _dateText.SetTextColor(colorStateList);
                _timeChevron.Visibility = _dateChevron.Visibility = _canChangeDate ? ViewStates.Visible : ViewStates.Gone;
                var backgroundRes = _canChangeDate ? Resource.Drawable.rounded_bordered_background : Resource.Color.transparent;
                _dateContent.SetBackgroundResource(backgroundRes);
                _timeContent.SetBackgroundResource(backgroundRes);
                _timeContent.Enabled = CanChangeDate;
                _dateContent.Enabled = CanChangeDate;
                // Margins are recomputed only after the new flag is stored, because
                // UpdateDateTimePicker reads CanChangeDate.
                UpdateDateTimePicker(_dateContent);
                UpdateDateTimePicker(_timeContent);
                View?.RequestLayout();
            }
        }

        /// <summary>
        /// The picker's month is zero-based, hence Month + 1. The stored hour and minute are kept,
        /// and seconds are reset to zero.
        /// </summary>
        public void DateSelected(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            var changeDateLocal = new DateTime(e.Year, e.Month + 1, e.DayOfMonth, ViewModel.ChangeDateLocal.Hour,
                ViewModel.ChangeDateLocal.Minute, 0);
            var changeDateUtc = changeDateLocal.ToUniversalTime();
            var now = DateTimeHelper.UtcNowRoundedToMinutes;
            // A future moment is clamped to now, rounded to minutes. For example, picking today
            // while the stored time is 23:00 and the clock reads 14:05 stores 14:05.
            if (changeDateUtc > now)
            {
                changeDateUtc = now;
            }
            ViewModel.ChangeDateUtc = changeDateUtc;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.track_change_fragment_dialog, null);
            var fragmentDialogContent = view.FindViewById<ConstraintLayout>(Resource.Id.fragment_dialog_content);
            var checkboxRecycler = view.FindViewById<MvxRecyclerView>(Resource.Id.checkbox_recycler);
            // The fields used by the CanChangeDate setter are looked up before set.Apply below,
            // because applying the binding can run that setter.
            _dateContent = view.FindViewById<View>(Resource.Id.date_content);
            _timeContent = view.FindViewById<View>(Resource.Id.time_content);
            _timeIcon = view.FindViewById<ImageView>(Resource.Id.time_icon);
            _timeChevron = view.FindViewById<ImageView>(Resource.Id.time_chevron);
            _timeText = view.FindViewById<TextViewWithFont>(Resource.Id.time_text);
            _dateIcon = view.FindViewById<ImageView>(Resource.Id.date_icon);
            _dateChevron = view.FindViewById<ImageView>(Resource.Id.date_chevron);
            _dateText = view.FindViewById<TextViewWithFont>(Resource.Id.date_text);
            // The dialog content is sized to the activity's info-dialog width and height from
            // ActivityHelper.
            var lp = new RelativeLayout.LayoutParams(
                    ActivityHelper.InfoDialogWidthPixels(Activity),
                    ActivityHelper.InfoDialogHeightPixels(Activity));
            fragmentDialogContent.LayoutParameters = lp;

            // Each event is drawn with the checkbox_item layout, and a row tap reaches
            // SelectedEventChangedCommand through the ItemClick binding.
            var adapter = new TrackChangeAdapter((IMvxAndroidBindingContext) BindingContext)
            {
                ItemTemplateSelector = new MvxDefaultTemplateSelector(Resource.Layout.checkbox_item)
            };
            checkboxRecycler.SetAdapter(adapter);
            checkboxRecycler.SetLayoutManager(new LinearLayoutManager(Context));

            _dateContent.Click += DateOnClick;
            _timeContent.Click += TimeOnClick;
            var set = this.CreateBindingSet<TrackChangeView, TrackChangeViewModel>();
            set.Bind(adapter)
                .For(a => a.ItemsSource)
                .To(vm => vm.Events);
            set.Bind(adapter)
                .For(a => a.ItemClick)
                .To(vm => vm.SelectedEventChangedCommand);
            set.Bind(this)
                .For(a => a.CanChangeDate)
                .To(vm => vm.CanChangeDate);
            set.Apply();

            // AdjustResize lets the dialog window shrink when the soft keyboard opens.
            Dialog.Window.SetSoftInputMode(SoftInput.AdjustResize);
            _editText = view.FindViewById<EditText>(Resource.Id.comment_edit_text);
            _actionButton = view.FindViewById<Button>(Resource.Id.action_button);
            _editText.SetRawInputType(InputTypes.ClassText | InputTypes.TextFlagMultiLine | InputTypes.TextFlagCapSentences);
            // Comment length is capped at MaxCommentLength; when there is no view model, the cap
            // falls back to 0.
            _editText.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(ViewModel?.MaxCommentLength ?? 0) });
            _actionButton.Click += ActionButtonOnClick;
            return view;
        }
        public override void OnDestroy()
        {
            _actionButton.Click -= ActionButtonOnClick;
            _dateContent.Click -= DateOnClick;
            _timeContent.Click -= TimeOnClick;

            base.OnDestroy();
        }

        /// <summary>
        /// No future check happens here. When the stored date is today, TimeOnClick gave the dialog
        /// the current hour and minute as its maximum.
        /// </summary>
        public void TimeSelected(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            var changeDateLocal = new DateTime(ViewModel.ChangeDateLocal.Year, ViewModel.ChangeDateLocal.Month, ViewModel.ChangeDateLocal.Day, e.HourOfDay,
                e.Minute, 0);
            ViewModel.ChangeDateUtc = changeDateLocal.ToUniversalTime();
        }

        private void ActionButtonOnClick(object sender, EventArgs e)
        {
            // Only hides the soft keyboard for the comment field; the manager wrapper is disposed
            // after use.
            using (var manager = InputMethodManager.FromContext(Activity))
            {
                manager.HideSoftInputFromWindow(_editText.WindowToken, HideSoftInputFlags.NotAlways);
            }
        }

        private void DateOnClick(object sender, EventArgs e)
        {
            // ChangeDateLocal's month is made zero-based for the dialog, and setting MaxDate to
            // the current instant keeps later days from being picked.
            var datePicker = new DatePickerDialog(Activity, DateSelected, ViewModel.ChangeDateLocal.Year, ViewModel.ChangeDateLocal.Month - 1, ViewModel.ChangeDateLocal.Day);
            datePicker.DatePicker.MaxDate = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            datePicker.Show();
        }

        private void TimeOnClick(object sender, EventArgs e)
        {
            var timePicker = new LucyTimePickerDialog(Activity, TimeSelected, ViewModel.ChangeDateLocal.Hour,
                ViewModel.ChangeDateLocal.Minute, DateFormat.Is24HourFormat(Activity));
            var time = DateTime.Now;
            // Time limits apply only when the stored date is today; for earlier days any time can
            // be chosen.
            if (DateTime.Today == ViewModel.ChangeDateLocal.Date)
            {
                timePicker.MaxHour = time.Hour;
                timePicker.MaxMinute = time.Minute;
            }
            timePicker.Show();
        }

        /// <summary>
        /// Layout params without margins are left unchanged. Otherwise the left margin is large
        /// when the field is editable and 0 when it is not, the other margins use medium spacing,
        /// and padding is always large.
        /// </summary>
        private void UpdateDateTimePicker(View content)
        {
            if (content.LayoutParameters is not ViewGroup.MarginLayoutParams layoutParams)
            {
                return;
            }
            var largeSpacing = Resources.GetDimensionPixelOffset(Resource.Dimension.spacing_large);
            var regularSpacing = Resources.GetDimensionPixelOffset(Resource.Dimension.spacing_medium);
            layoutParams.SetMargins(CanChangeDate ? largeSpacing : 0, regularSpacing, regularSpacing, regularSpacing);
            content.LayoutParameters = layoutParams;
            content.SetPadding(largeSpacing, largeSpacing, largeSpacing, largeSpacing);
        }
    }
}
