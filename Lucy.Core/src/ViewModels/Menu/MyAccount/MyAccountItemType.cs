/*
 * Enumerates six my-account actions, from profile information through account deletion, numbered
 * from zero.
 */
namespace Lucy.Core.ViewModels.Menu.MyAccount
{
    public enum MyAccountItemType
    {
        ProfileInformation,
        ChangePassword,
        TermsAndConditions,
        PrivacyPolicy,
        SignOut,
        DeleteAccount
    }
}
