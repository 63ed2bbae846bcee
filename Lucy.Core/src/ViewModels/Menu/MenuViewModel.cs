/*
 * Builds the menu as three fixed sections of entries and routes taps to navigation. Each entry
 * carries its own command, and ItemSelected only forwards a tapped item to that command, so the
 * view can bind one command for the whole list. Most entries go straight to a view model through
 * Navigate<T>. The hardware and loved-one entries run handlers that first set state or choose a
 * destination.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Braritra.Shared.Localization;
using Lucy.Core.CI;
using Lucy.Core.CI.ViewModels;
using Lucy.Core.CI.ViewModels.Base;
using Lucy.Core.Common.Services.Localization;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Lucy.Core.ViewModels.Menu
{
    public class MenuViewModel : BaseTabViewModel
    {
        private readonly LucyContext _lucyContext;

        public MenuViewModel(LucyContext lucyContext)
        {
            _lucyContext = lucyContext;
            // Localization must be set before GetItems runs, because every title and subtitle is
            // read from it.
            Localization = LocalizationService.Localized.Menu;
            ItemSelected = new MvxAsyncCommand<MenuItem>(OnItemSelected);
            // ToList runs the iterator once, so the sections, items and their localized strings
            // are fixed when this instance is constructed.
            Items = GetItems().ToList();
        }

        public IList<MenuSection> Items { get; }

        public MvxAsyncCommand<MenuItem> ItemSelected { get; }

        public Localization.Menu Localization { get; }

        /// <summary>
        /// Yields the sections in display order; only the second section, which holds the hardware
        /// entry, is flagged to show an image.
        /// </summary>
        private IEnumerable<MenuSection> GetItems()
        {
            yield return new MenuSection(Localization.Section1, false,
                new MenuItem(MenuItemType.MyAccount, 
                        Localization.MyAccountTitle, 
                        Localization.MyAccountSubtitle,
                        Navigate<MyAccount.MyAccountViewModel>),
                        new MenuItem(MenuItemType.Notifications, 
                        Localization.NotificationsTitle, 
                        Localization.NotificationsSubtitle,
                        Navigate<Reminders.RemindersViewModel>)
                );
            
            yield return new MenuSection(Localization.Section2, true,
                new MenuItem(MenuItemType.Hardware,
                    Localization.HardwareTitle,
                    Localization.HardwareSubtitle,
                    OnHardwareSelected));
            
            yield return new MenuSection(Localization.Section3, false,
                new MenuItem(MenuItemType.LovedOne,
                        Localization.LovedOneTitle,
                        Localization.LovedOneSubtitle,
                        OnLovedOneSelected),
                    new MenuItem(MenuItemType.Products,
                        Localization.ProductsTitle,
                        Localization.ProductsSubtitle,
                        Navigate<CI.ViewModels.ProductsSelection.ProductsViewModel>),
                new MenuItem(MenuItemType.PharmacyLocator, 
                    Localization.PharmacyLocatorTitle, 
                    Localization.PharmacyLocatorSubtitle,
                    Navigate<Help.PharmacyLocator.PharmacyLocatorViewModel>),
                new MenuItem(MenuItemType.Help, 
                    Localization.HelpTitle, 
                    Localization.HelpSubtitle,
                    Navigate<Help.HelpViewModel>)
            );
        }

        private Task OnHardwareSelected()
        {
            // Resets IsSettingUpChangeIndicator to false before opening the hardware info screen.
            LucyContext.IsSettingUpChangeIndicator = false;
            return NavigationService.Navigate<HardwareInfoViewModel>();
        }

        private Task OnLovedOneSelected()
        {
            // With no loved one on the context yet, the user is sent to setup; otherwise to the
            // existing loved one's screen.
            if (_lucyContext.LovedOne == null)
            {
                return NavigationService.Navigate<LovedOne.SetupLovedOneViewModel>();
            }

            return NavigationService.Navigate<LovedOne.LovedOneViewModel>();
        }

        private Task OnItemSelected(MenuItem item)
        {
            return item.ItemTapCommand.ExecuteAsync();
        }

        private Task Navigate<T>() where T : IMvxViewModel
        {
            return NavigationService.Navigate<T>();
        }
    }
}
