/*
 * Declares asynchronous calls to read and save a LovedOneModel and to replace its photo with raw
 * image bytes or remove it. Every call returns a ResponseData wrapper.
 */
namespace Lucy.Core.Services.LucyApi
{
    using System;
    using System.Threading.Tasks;
    using Lucy.Core.Common.Models.LovedOne;
    using Braritra.Shared.Rest.Models;

    public interface ILovedOneService : IDisposable
    {
        Task<ResponseData<LovedOneModel>> GetLovedOneAsync();

        Task<ResponseData> CreateOrUpdateLovedOneAsync(LovedOneModel model);

        Task<ResponseData> UpdatePhotoAsync(byte[] image);

        Task<ResponseData> RemovePhotoAsync();
    }
}
