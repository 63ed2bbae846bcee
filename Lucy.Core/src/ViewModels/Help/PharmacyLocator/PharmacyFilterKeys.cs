/*
 * Lists three pharmacy filter keys, from country down to city.
 */
namespace Lucy.Core.ViewModels.Help.PharmacyLocator
{
    public enum PharmacyFilterKeys
    {
        Country,
        State,
        City
    }
}
