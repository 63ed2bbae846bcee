/*
 * Parses, validates and formats phone numbers with the libphonenumber port (PhoneNumbers), and
 * maps between regions and calling codes. Numbers written without a leading "+" are parsed against
 * a default region. That region is the user's profile country, or the localization service's
 * country when the profile has none. Parse failures are returned as false, null or 0 and are not
 * thrown.
 */
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.Localization;
using PhoneNumbers;
using System;
using System.Threading.Tasks;

namespace Lucy.Core.Services.Misc
{
    /// <summary>
    /// Service to validate phone numbers
    /// </summary>
    public class PhoneNumberService : IPhoneNumberService
    {
        private readonly ILocalizationService _localizationService;
        private readonly ISecurityManager _securityManager;

        /// <summary>
        /// This is re-evaluated on every use, so a change of user or profile country takes effect
        /// on the next call.
        /// </summary>
        private string CountryCode => _securityManager.User?.Profile?.Country ?? _localizationService.CountryCode;

        public PhoneNumberService(ILocalizationService localizationService, ISecurityManager securityManager)
        {
            _localizationService = localizationService;
            _securityManager = securityManager;
        }

        /// <inheritdoc cref="IPhoneNumberService.Initialize()"/>
        public void Initialize()
        {
            // The task is not awaited, so Initialize returns at once and any exception stays
            // inside the discarded task.
            Task.Run(() => PhoneNumberUtil.GetInstance().GetMetadataForRegion(CountryCode));
        }

        /// <see cref="IPhoneNumberService.Format(string)"/>
        public string Format(string number)
        {
            PhoneNumber validPhoneNumber;
            // Format returns null for anything IsValid rejects.
            if (IsValid(number, out validPhoneNumber))
            {
                PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();
                // INTERNATIONAL output starts with "+" and the calling code.
                return phoneUtil.Format(validPhoneNumber, PhoneNumberFormat.INTERNATIONAL);
            }

            return null;
        }

        /// <see cref="IPhoneNumberService.IsValid(string, out PhoneNumber)"/>
        public bool IsValid(string number, out PhoneNumber phoneNumber)
        {
            try
            {
                PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();
                phoneNumber = phoneUtil.Parse(number, CountryCode);
                // Both checks must pass: the number must be valid, and it must be possible as a
                // mobile number, so numbers that cannot be mobiles are rejected.
                return phoneUtil.IsValidNumber(phoneNumber) && phoneUtil.IsPossibleNumberForType(phoneNumber, PhoneNumberType.MOBILE);
            }
            catch (PhoneNumbers.NumberParseException)
            {
                // The out value is null whenever parsing throws.
                phoneNumber = null;
                return false;
            }
        }

        /// <see cref="IPhoneNumberService.GetCountryCode(string)"/>
        public int GetCountryCode(string number)
        {
            try
            {
                PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();
                PhoneNumber phoneNumber = phoneUtil.Parse(number, CountryCode);
                return phoneNumber.CountryCode;
            }
            catch (PhoneNumbers.NumberParseException)
            {
                // Zero stands for "not parseable" and is never a real calling code.
                return 0;
            }
        }

        /// <see cref="IPhoneNumberService.IsValid(string)"/>
        public bool IsValid(string number)
        {
            PhoneNumber phoneNumber;
            return IsValid(number, out phoneNumber);
        }

        /// <see cref="IPhoneNumberService.IsValidPrefix(string)"/>
        public bool IsValidPrefix(string prefix)
        {
            var phoneUtil = PhoneNumberUtil.GetInstance();

            // "+44" parses to 44, which maps to a known region, so it passes. "44" fails the "+"
            // test. "+" alone leaves an empty string that int.TryParse rejects. "ZZ" is the
            // library's unknown region.
            return !string.IsNullOrEmpty(prefix)
                   && prefix.StartsWith("+", StringComparison.Ordinal)
                   && int.TryParse(prefix.Substring(1), out var countryCode)
                   && phoneUtil.GetRegionCodeForCountryCode(countryCode) != "ZZ";
        }

        /// <see cref="IPhoneNumberService.GetPrefixForCountry(string)"/>
        public int GetPrefixForCountry(string countryCode)
        {
            // For a region the library does not know, this returns 0.
            return PhoneNumberUtil.GetInstance().GetCountryCodeForRegion(countryCode);
        }

        /// <summary>
        /// The calling code of the default region used for parsing.
        /// </summary>
        public int Prefix => PhoneNumberUtil.GetInstance().GetCountryCodeForRegion(CountryCode);
    }
}
