/*
 * Chooses the consent text, privacy policy and terms of use for the user's country. It also
 * decides whether SMS invitations and phone numbers by calling code are allowed. An explicit
 * country code wins over the signed-in user's profile country. US and CA get the North American
 * texts. Other countries get a "Description" plus upper-case country property found by reflection,
 * falling back to "DescriptionEU".
 */
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.Dialogs;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Utilities;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System;

namespace Lucy.Core.Services.Misc
{
    /// <summary>
    /// Service to manage what policy we must show for each country
    /// </summary>
    public class LegalService : ILegalService
    {
        private readonly ILocalizationService _localizationService;
        private readonly ISecurityManager _securityManager;
        private readonly IPhoneNumberService _phoneNumberService;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Matching is exact, so only upper-case "US" and "CA" are treated as North American.
        /// </summary>
        private readonly string[] _northAmerica = new string[] { "US", "CA" };
        /// <summary>
        /// Calling codes that IsCountryCodeNumberAllowed refuses.
        /// </summary>
        private readonly int[] _forbiddenCountryCodes = new int[] { 1 };

        public LegalService(ILocalizationService localizationService, ISecurityManager securityManager, IPhoneNumberService phoneNumberService, IDialogService dialogService)
        {
            _localizationService = localizationService;
            _securityManager = securityManager;
            _phoneNumberService = phoneNumberService;
            _dialogService = dialogService;
        }

        /// <see cref="ILegalService.AllowSmsInvitations"/>
        public bool AllowSmsInvitations => !IsUserFromNorthAmerica(null);

        /// <see cref="ILegalService.GetConsent(string)"/>
        public string GetConsent(string code = null)
        {
            // With a null code, the user's profile country decides. With neither a code nor a
            // profile country, the EU consent is returned.
            bool isNorthAmericanCountry = IsUserFromNorthAmerica(code);
            return isNorthAmericanCountry ? _localizationService.Localized.NewAccount.ConsentNA : _localizationService.Localized.NewAccount.ConsentEU;
        }

        /// <see cref="ILegalService.ShowPrivacyPolicy(string)"/>
        public Task ShowPrivacyPolicy(string code = null)
        {
            bool isNorthAmericanCountry = IsUserFromNorthAmerica(code);
            // For code "de", this reads "DescriptionDE" from the PrivacyPolicy object and uses
            // "DescriptionEU" when that property is absent or null.
            string policyLink = isNorthAmericanCountry ? _localizationService.Localized.PrivacyPolicy.DescriptionNA : GetValueForCountry(code, _localizationService.Localized.PrivacyPolicy);
            return BrowserHelper.TryOpenBrowser(policyLink, (c) => _dialogService.ShowPrivacyPolicyDialog(c));
        }

        /// <see cref="ILegalService.ShowTermsOfUse(string, bool)"/>
        public Task<bool> ShowTermsOfUse(string code = null, bool buttonHidden = false)
        {
            bool isNorthAmericanCountry = IsUserFromNorthAmerica(code);
            // The terms follow the same rule as the privacy policy, with the NA text for US/CA and
            // the per-country or EU text for all others.
            string term = isNorthAmericanCountry ? _localizationService.Localized.TermsAndConditions.DescriptionNA : GetValueForCountry(code, _localizationService.Localized.TermsAndConditions);
            return _dialogService.ShowTermsOfUseDialog(term, buttonHidden);
        }

        /// <summary>
        /// The property argument is any localization object, and its runtime type is searched by
        /// property name.
        /// </summary>
        private string GetValueForCountry(string code, object property)
        {

            string selectedCountry = code ?? _securityManager.User?.Profile?.Country;

            //Try to find the key with country code
            PropertyInfo[] propertyInfo = property.GetType().GetProperties();
            string value = null;
            if (selectedCountry != null)
            {
                // The country is upper-cased, so "fr" and "FR" both look up "DescriptionFR".
                value = propertyInfo.FirstOrDefault(p => p.Name == $"Description{selectedCountry.ToUpper()}")?.GetValue(property) as string;
            }

            //If is null try to select the default option for UE
            value ??= propertyInfo.FirstOrDefault(p => p.Name == "DescriptionEU")?.GetValue(property) as string;

            return value;
        }

        /// <see cref="ILegalService.IsCountryCodeNumberAllowed(string)"/>
        public bool IsCountryCodeNumberAllowed(string code)
        {
            // GetCountryCode returns 0 when a number cannot be parsed, and 0 is not in the list,
            // so unparsable numbers pass this check.
            return !_forbiddenCountryCodes.Contains(_phoneNumberService.GetCountryCode(code));
        }

        /// <summary>
        /// Contains(null) is false, so a missing code and a missing profile country both count as
        /// outside North America.
        /// </summary>
        private bool IsUserFromNorthAmerica(string code) 
            => _northAmerica.Contains(code ?? _securityManager.User?.Profile?.Country);
    }
}
