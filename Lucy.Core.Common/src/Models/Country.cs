/*
 * A selectable country whose Id is its country code, with the name stored as Title.
 */
namespace Lucy.Core.Common.Models
{
    public class Country : SelectionListItem
    {
        public string CountryCode { get; }

        public override string Id => CountryCode;

        public Country(string countryCode, string name)
        {
            CountryCode = countryCode;
            Title = name;
        }
    }
}
