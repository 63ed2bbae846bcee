/*
 * Declares asynchronous support calls: uploading log files by path, reading the API version and
 * latest app version, listing pharmacies, and sending support or survey emails tagged with a
 * country code. Every call returns ResponseData, some with a typed payload.
 */
namespace Lucy.Core.Services.LucyApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Lucy.Core.Models;
    using Braritra.Shared.Rest.Models;

    public interface ISupportService : IDisposable
    {
        Task<ResponseData> UploadLogs(string[] filePaths);

        Task<ResponseData<string>> GetApiVersion();

        Task<ResponseData<LatestAppVersionModel>> GetLatestAppVersion();

        Task<ResponseData<IList<PharmacyModel>>> GetPharmaciesAsync();

        Task<ResponseData> SendSupportEmailAsync(string title, string comment, string countryCode);

        Task<ResponseData> SendSurveyEmailAsync(int rating, string comment, string countryCode);
    }
}
