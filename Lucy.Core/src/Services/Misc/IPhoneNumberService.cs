/*
 * Declares phone-number helpers: an integer prefix, an Initialize step, formatting, validating
 * numbers and prefixes, and mapping to country codes.
 */
namespace Lucy.Core.Services.Misc
{
    public interface IPhoneNumberService
    {
        int Prefix { get; }

        void Initialize();

        string Format(string number);

        bool IsValid(string number);

        bool IsValidPrefix(string prefix);

        int GetCountryCode(string number);

        int GetPrefixForCountry(string countryCode);
    }
}
