namespace Lucy.Core.Common.Services.Dialogs
{
    /// <summary>
    /// The button that closed a dialog.
    /// </summary>
    public enum DialogResult
    {
        /// <summary>
        /// ShowAlert and ShowTwoOptionsAlert count only PrimaryButton as a yes.
        /// </summary>
        PrimaryButton,
        SecondaryButton,
        CloseButton
    }
}
