using System.Threading;
using System.Threading.Tasks;
using Lucy.Core.Common.Models;

namespace Lucy.Core.Common.Security
{
    /// <summary>
    /// Signs the user in and out, and keeps the tokens of the signed-in user.
    /// </summary>
    public interface ISecurityManager : ISecurityContext
    {
        void Initialize();

        Task LoginAsync(string userName, string password);

        /// <summary>
        /// Overload for a sign-in whose AuthenticationResult is already at hand.
        /// </summary>
        Task LoginAsync(AuthenticationResult result, string userName);

        void Logout();

        /// <summary>
        /// Takes a token so the refresh can be cancelled.
        /// </summary>
        Task RefreshAccessToken(CancellationToken cancellationToken);
    }
}
