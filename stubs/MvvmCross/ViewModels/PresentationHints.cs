// Stand-in for MvvmCross (not served by NuGet here): presentation hints passed through ChangePresentation to the view presenter.
using System;

namespace MvvmCross.ViewModels
{
    /// <summary>A request to the view presenter that is not "show" or "close" (the app may derive its own).</summary>
    public abstract class MvxPresentationHint
    {
    }

    /// <summary>Close view models from the top of the stack until one of the given type is on top.</summary>
    public class MvxPopPresentationHint : MvxPresentationHint
    {
        public MvxPopPresentationHint(Type viewModelToPopTo)
        {
            ViewModelToPopTo = viewModelToPopTo ?? throw new ArgumentNullException(nameof(viewModelToPopTo));
        }

        public Type ViewModelToPopTo { get; }
    }

    /// <summary>Close every view model above the root of the stack.</summary>
    public class MvxPopToRootPresentationHint : MvxPresentationHint
    {
    }
}
