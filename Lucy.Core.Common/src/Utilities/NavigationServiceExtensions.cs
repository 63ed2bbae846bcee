/*
 * Turns three presenter hints into extension calls. Each passes its hint to ChangePresentation and
 * returns that task, so the active presenter decides what the hint does.
 */
using System;
using System.Threading.Tasks;
using Lucy.Core.Common.Models.Presentation;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Lucy.Core.Common.Utilities
{
    /// <summary>
    /// Navigation back through several screens at once, handled by the presenter.
    /// </summary>
    public static class NavigationServiceExtensions
    {
        /// <summary>
        /// The hint carries a type, not an instance, so the presenter picks which screen of that
        /// type to stop at.
        /// </summary>
        public static Task PopTo(this IMvxNavigationService navigationService, Type viewModelType)
        {
            return navigationService.ChangePresentation(new MvxPopPresentationHint(viewModelType));
        }

        public static Task PopToRoot(this IMvxNavigationService navigationService)
        {
            return navigationService.ChangePresentation(new MvxPopToRootPresentationHint());
        }

        public static Task Exit(this IMvxNavigationService navigationService)
        {
            return navigationService.ChangePresentation(new ExitPresentationHint());
        }
    }
}
