namespace Lucy.Core.Common.ViewModels.Base
{
    /// <summary>
    /// Marks the screen where making a new account starts, to go back to it when the session expires.
    /// </summary>
    public interface INewAccountViewModel
    {
    }
}
