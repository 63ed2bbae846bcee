/*
 * Opens the phone's dialer with the given number filled in.
 */
namespace Lucy.Core.Common.Services.Misc
{
    public interface IPhoneAppService
    {
        void OpenDialerWithNumber(string phoneNumber);
    }
}
