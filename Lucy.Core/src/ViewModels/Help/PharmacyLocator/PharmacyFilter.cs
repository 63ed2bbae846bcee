/*
 * Immutable pairing of a filter key with its selected value, both fixed at construction.
 */
namespace Lucy.Core.ViewModels.Help.PharmacyLocator
{
    public class PharmacyFilter
    {
        public PharmacyFilterKeys Key { get; }

        public PharmacySelectionItem Value { get; }

        public PharmacyFilter(PharmacyFilterKeys key, PharmacySelectionItem value)
        {
            Key = key;
            Value = value;
        }
    }
}
