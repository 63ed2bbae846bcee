namespace Lucy.Core.Common.ViewModels.Base
{
    /// <summary>
    /// How BaseViewModel.HandleRequestError shows an error that has no handling of its own.
    /// </summary>
    public enum ErrorAction
    {
        /// <summary>
        /// None requires a customErrorHandler; HandleRequestError throws without one.
        /// </summary>
        None,
        Toast,
        Alert
    }
}
