/*
 * Obtains tokens from the service, by user name and password, or by trading a refresh token for a
 * new AuthenticationResult.
 */
using System.Threading.Tasks;
using Lucy.Core.Common.Models;

namespace Lucy.Core.Common.Services.LucyApi
{
    public interface IAuthenticationService
    {
        Task<AuthenticationResult> AuthenticateAsync(string userName, string password);

        Task<AuthenticationResult> RefreshAccessTokenAsync(string refreshToken);
    }
}
