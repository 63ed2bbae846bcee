/*
 * Builds the dialog for input modals: themed, with no title bar, on a transparent background,
 * closable with back but not by touching outside.
 */
using Android.OS;
using Android.Views;
using Lucy.Droid.Common;
using MvvmCross.ViewModels;

namespace Lucy.Droid.Common.Views.Base
{
    public abstract class BaseInputModalDialogFragment<TViewModel> : BaseDialogFragment<TViewModel>
        where TViewModel : MvxViewModel
    {
        public override Android.App.Dialog OnCreateDialog(Bundle savedState)
        {
            var dialog = new Android.App.Dialog(Activity, Resource.Style.ThemeInputModalDialogFragment);
            // Requested before any content is set, since Android rejects window features added
            // afterwards.
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            dialog.SetCanceledOnTouchOutside(false);
            dialog.SetCancelable(true);
            dialog.Window.SetBackgroundDrawableResource(Resource.Color.transparent);
            return dialog;
        }
    }
}
