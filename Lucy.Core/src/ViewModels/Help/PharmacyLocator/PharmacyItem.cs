/*
 * Wraps a pharmacy model for display: the name is read from the model each time, while the address
 * text is computed once at construction.
 */
using Lucy.Core.Models;

namespace Lucy.Core.ViewModels.Help.PharmacyLocator
{
    public class PharmacyItem
    {
        internal readonly PharmacyModel Model;

        public string Name => Model.Name;

        public string AddressText { get; }

        public PharmacyItem(PharmacyModel model)
        {
            Model = model;
            AddressText = Model.GetAddressText();
        }
    }
}
