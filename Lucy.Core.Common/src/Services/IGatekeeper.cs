using System.Threading.Tasks;
using Braritra.Shared.Rest.Models;

namespace Lucy.Core.Common.Services
{
    /// <summary>
    /// Lets the signed-in user into the app, and out of it.
    /// </summary>
    public interface IGatekeeper
    {
        /// <summary>
        /// Only entering returns response data that the caller can inspect.
        /// </summary>
        Task<IResponseData> EnterAsync();

        Task ExitAsync();

        Task DeleteAccount();
    }
}
