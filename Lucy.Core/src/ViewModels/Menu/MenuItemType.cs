/*
 * Enumerates seven menu entries, numbered from zero in declaration order.
 */
namespace Lucy.Core.ViewModels.Menu
{
    public enum MenuItemType
    {
        MyAccount,
        Notifications,
        Hardware,
        LovedOne,
        Products,
        PharmacyLocator,
        Help
    }
}
