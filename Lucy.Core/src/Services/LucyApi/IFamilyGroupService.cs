/*
 * Declares the asynchronous family-group calls: reading, creating and renaming the family,
 * removing a member by id, fetching last-updated timestamps and transferring ownership to another
 * user, optionally leaving. Each result comes wrapped in ResponseData.
 */
namespace Lucy.Core.Services.LucyApi
{
    using System;
    using System.Threading.Tasks;
    using Lucy.Core.Common.Models;
    using Lucy.Core.Common.Models.Family;
    using Braritra.Shared.Rest.Models;

    public interface IFamilyGroupService : IDisposable
    {
        Task<ResponseData<FamilyModel>> GetFamilyAsync();

        Task<ResponseData> CreateFamilyAsync(string name);

        Task<ResponseData> UpdateFamilyAsync(string name);

        Task<ResponseData> RemoveFromFamily(int id);

        Task<ResponseData<LastUpdatedTimestamps>> GetLastUpdatedTimestamps();

        Task<ResponseData> TransferOwnershipAsync(int targetAppUserId, bool leaveTeam);
    }
}
