/*
 * Declares legal-text access: an SMS-invitation flag, a consent string, terms and privacy displays
 * optionally keyed by a code, and a country-code check.
 */
namespace Lucy.Core.Services.Misc
{
    using System.Threading.Tasks;

    public interface ILegalService
    {
        bool AllowSmsInvitations { get; }

        string GetConsent(string code = null);

        Task<bool> ShowTermsOfUse(string code = null, bool buttonHidden = false);

        Task ShowPrivacyPolicy(string code = null);

        bool IsCountryCodeNumberAllowed(string code);
    }
}
