/*
 * Declares two asynchronous invitation calls: sending a code to a recipient with a locale and
 * invitation type, and checking a code, answered as a bool.
 */
namespace Lucy.Core.Services.LucyApi
{
    using System;
    using System.Threading.Tasks;
    using Lucy.Core.Common.Models.Family;
    using Braritra.Shared.Rest.Models;

    public interface IInvitationService : IDisposable
    {
        Task<ResponseData> SendInvitationCodeAsync(string recipient, string locale, InvitationType invitationType);

        Task<ResponseData<bool>> ValidateInvitationCodeAsync(string code);
    }
}
