/*
 * Declares one asynchronous call that yields a photo as bytes.
 */
namespace Lucy.Core.Services.Misc
{
    using System.Threading.Tasks;

    public interface IPhotoService
    {
        Task<byte[]> GetPhotoAsync();
    }
}
