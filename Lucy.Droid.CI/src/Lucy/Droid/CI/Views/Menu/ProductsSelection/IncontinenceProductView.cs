/*
 * An Android card view that shows one incontinence product, filled through MvvmCross bindings to
 * an IncontinenceProduct model. The constructor inflates the layout and caches its child views.
 * Setting a non-null DataContext replaces the binding context and rebuilds every binding, which
 * then pushes text, strip length and webshop-link visibility into the cached views. Large switches
 * between a compact shadowed card and a borderless large layout. The Length setter picks its label
 * styles from Large at the moment it runs, so Large should be set before the binding assigns
 * Length.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Lucy.Core.CI.Models;
using Lucy.Core.Common.Models;
using Lucy.Droid.Common.Utils;
using Lucy.Droid.Common.Views.Custom;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace Lucy.Droid.CI.Views.Menu.ProductsSelection
{
    public class IncontinenceProductView : LinearLayout, IMvxBindingContextOwner
    {
        TextViewWithFont _attributeKeyText;
        TextViewWithFont _attributeValueText;
        object _dataContext;
        ImageButton _editButton;
        /// <summary>
        /// Backing value for Large; the Length setter also reads it to choose between normal and
        /// large label styles.
        /// </summary>
        bool _large;
        TextViewWithFont _longText;
        TextViewWithFont _mediumText;
        TextViewWithFont _requiredLengthText;
        ViewGroup _roundedView;
        View _separatorView;
        TextViewWithFont _shortText;
        TextViewWithFont _sizeText;
        TextViewWithFont _sizeTitle;
        ImageView _stripImage;
        TextViewWithFont _titleText;
        bool _hasWebshopLink;
        TextViewWithFont _webshopLinkSubtext;
        TextViewWithFont _webshopLinkText;
        ConstraintLayout _webshopLinkView;

        /// <summary>
        /// Inflate with this as root adds the layout's children to this view, so SetupViews must
        /// come after it or every FindViewById lookup would find nothing.
        /// </summary>
        public IncontinenceProductView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Inflate(context, Resource.Layout.incontinence_product_view, this);
            SetupViews();
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => _dataContext;

            // A null assignment only stores the value; the previous binding context and its
            // bindings stay in place.
            set
            {
                _dataContext = value;
                if (_dataContext == null)
                    return;
                // Old bindings are cleared first so the previous model stops pushing values into
                // these shared views once the new context takes over.
                BindingContext?.ClearAllBindings();
                BindingContext = new MvxBindingContext { DataContext = _dataContext };
                SetupBindings();
            }
        }

        /// <summary>
        /// Exposed without any binding; nothing in this class attaches a click handler to it.
        /// </summary>
        public ImageButton EditButton => _editButton;

        public bool Large
        {
            get => _large;

            // Large true shows the required-length label, hides the separator and edit button, and
            // drops the rounded shadow background; false reverses each of these.
            set
            {
                _large = value;
                _titleText.SetTextAppearance(_large ? Resource.Style.IncontinenceProductTitleLarge : Resource.Style.IncontinenceProductTitle);
                // The typeface is set after the text appearance, so the bold custom font is what
                // stays in effect on the title.
                _titleText.SetTypeface(CustomFontHelper.GetFontFromEnum(Context, CustomFontHelper.FontType.MontserratBold), TypefaceStyle.Normal);
                _requiredLengthText.Visibility = _large ? ViewStates.Visible : ViewStates.Gone;
                _separatorView.Visibility = _large ? ViewStates.Gone : ViewStates.Visible;
                _editButton.Visibility = _large ? ViewStates.Gone : ViewStates.Visible;
                _roundedView.SetBackgroundResource(_large ? Resource.Color.transparent : Resource.Drawable.bg_rounded_shadow);
            }
        }

        public StripLength Length
        {
            get => StripLength.Short;

            // Example: Medium with Large false sets the medium strip image, gives the medium label
            // the enabled style and gives short and long the disabled style. A value other than
            // the three cases leaves the image and styles unchanged.
            set
            {
                switch (value)
                {
                    case StripLength.Short:
                        _stripImage.SetImageResource(Resource.Drawable.ic_strip_short);
                        _shortText.SetTextAppearance(Large ? Resource.Style.IncontinenceProductLengthEnabledLarge : Resource.Style.IncontinenceProductLengthEnabled);
                        _mediumText.SetTextAppearance(Large ? Resource.Style.IncontinenceProductLengthDisabledLarge : Resource.Style.IncontinenceProductLengthDisabled);
                        _longText.SetTextAppearance(Large ? Resource.Style.IncontinenceProductLengthDisabledLarge : Resource.Style.IncontinenceProductLengthDisabled);
                        break;
                    case StripLength.Medium:
                        _stripImage.SetImageResource(Resource.Drawable.ic_strip_medium);
                        _mediumText.SetTextAppearance(Large ? Resource.Style.IncontinenceProductLengthEnabledLarge : Resource.Style.IncontinenceProductLengthEnabled);
                        _shortText.SetTextAppearance(Large ? Resource.Style.IncontinenceProductLengthDisabledLarge : Resource.Style.IncontinenceProductLengthDisabled);
                        _longText.SetTextAppearance(Large ? Resource.Style.IncontinenceProductLengthDisabledLarge : Resource.Style.IncontinenceProductLengthDisabled);
                        break;
                    case StripLength.Long:
                        _stripImage.SetImageResource(Resource.Drawable.ic_strip_long);
                        _longText.SetTextAppearance(Large ? Resource.Style.IncontinenceProductLengthEnabledLarge : Resource.Style.IncontinenceProductLengthEnabled);
                        _shortText.SetTextAppearance(Large ? Resource.Style.IncontinenceProductLengthDisabledLarge : Resource.Style.IncontinenceProductLengthDisabled);
                        _mediumText.SetTextAppearance(Large ? Resource.Style.IncontinenceProductLengthDisabledLarge : Resource.Style.IncontinenceProductLengthDisabled);
                        break;
                }

                // Runs for every value, after the styles, so all three labels end up in the bold
                // custom font whichever case matched.
                _shortText.SetTypeface(CustomFontHelper.GetFontFromEnum(Context, CustomFontHelper.FontType.MontserratRegular), TypefaceStyle.Bold);
                _mediumText.SetTypeface(CustomFontHelper.GetFontFromEnum(Context, CustomFontHelper.FontType.MontserratRegular), TypefaceStyle.Bold);
                _longText.SetTypeface(CustomFontHelper.GetFontFromEnum(Context, CustomFontHelper.FontType.MontserratRegular), TypefaceStyle.Bold);
            }
        }

        public bool HasWebshopLink
        {
            get => _hasWebshopLink;

            set
            {
                _hasWebshopLink = value;
                // Gone removes the link block from layout entirely rather than only hiding it, so
                // the card shrinks when there is no link.
                _webshopLinkView.Visibility = !_hasWebshopLink ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        void SetupBindings()
        {
            // BindingContext is always non-null here because only the DataContext setter calls
            // this, right after creating the context.
            BindingContext.ClearAllBindings();
            // The binding set is typed to IncontinenceProduct, so paths like vm.Localization.Size
            // resolve against that model type.
            var set = this.CreateBindingSet<IncontinenceProductView, IncontinenceProduct>();
            set.Bind(_titleText).To(vm => vm.Title);
            set.Bind(_attributeKeyText).To(vm => vm.AttributeKey);
            set.Bind(_attributeValueText).To(vm => vm.AttributeValue);
            set.Bind(_sizeTitle).To(vm => vm.Localization.Size);
            set.Bind(_sizeText).To(vm => vm.Size);
            // Binding to this view's own Length property makes each StripLength change run the
            // Length setter, which restyles the labels and swaps the strip image.
            set.Bind(this).For(v => v.Length).To(vm => vm.StripLength);
            set.Bind(_requiredLengthText).To(vm => vm.Localization.RequiredLength);
            set.Bind(_shortText).To(vm => vm.Localization.Short);
            set.Bind(_mediumText).To(vm => vm.Localization.Medium);
            set.Bind(_longText).To(vm => vm.Localization.Long);
            set.Bind(this).For(v => v.HasWebshopLink).To(vm => vm.HasWebshopLink);
            // The click is bound on the whole link container, so a tap anywhere in it runs
            // OpenWebshopLinkCommand.
            set.Bind(_webshopLinkView).For(v => v.BindClick()).To(vm => vm.OpenWebshopLinkCommand);
            set.Bind(_webshopLinkText).To(vm => vm.Localization.VisitTenaWebshop);
            set.Bind(_webshopLinkSubtext).To(vm => vm.Localization.ExternalPage);
            // Apply attaches the bindings to the current context and pushes the model's current
            // values into the views.
            set.Apply();
        }

        /// <summary>
        /// Each lookup depends on the ids in the inflated layout; a missing id leaves its field
        /// null and makes later property setters or bindings fail on that view.
        /// </summary>
        void SetupViews()
        {
            Orientation = Orientation.Vertical;
            _roundedView = FindViewById<ViewGroup>(Resource.Id.rounded_view);
            _titleText = FindViewById<TextViewWithFont>(Resource.Id.title_text);
            _editButton = FindViewById<ImageButton>(Resource.Id.edit_button);
            _attributeKeyText = FindViewById<TextViewWithFont>(Resource.Id.attribute_key_text);
            _attributeValueText = FindViewById<TextViewWithFont>(Resource.Id.attribute_value_text);
            _sizeTitle = FindViewById<TextViewWithFont>(Resource.Id.size_title_text);
            _sizeText = FindViewById<TextViewWithFont>(Resource.Id.size_text);
            _requiredLengthText = FindViewById<TextViewWithFont>(Resource.Id.required_length_text);
            _separatorView = FindViewById<View>(Resource.Id.separator_view);
            _stripImage = FindViewById<ImageView>(Resource.Id.strip_image);
            _shortText = FindViewById<TextViewWithFont>(Resource.Id.short_text);
            _mediumText = FindViewById<TextViewWithFont>(Resource.Id.medium_text);
            _longText = FindViewById<TextViewWithFont>(Resource.Id.long_text);
            _webshopLinkView = FindViewById<ConstraintLayout>(Resource.Id.webshop_link_view);
            _webshopLinkText = FindViewById<TextViewWithFont>(Resource.Id.webshop_link);
            _webshopLinkSubtext = FindViewById<TextViewWithFont>(Resource.Id.webshop_link_subtext);
        }
    }
}
