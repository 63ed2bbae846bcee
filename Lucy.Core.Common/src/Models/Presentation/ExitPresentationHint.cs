using MvvmCross.ViewModels;

namespace Lucy.Core.Common.Models.Presentation
{
    /// <summary>
    /// Asks the presenter to close every screen and start again from the app start.
    /// </summary>
    public class ExitPresentationHint : MvxPresentationHint
    {
    }
}
