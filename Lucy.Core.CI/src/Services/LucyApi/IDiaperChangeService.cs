/*
 * Declares the diaper change API calls: adding, updating, deleting and restoring records, fetching
 * recent records or those since a start time, sending a monthly report, and asking whether a
 * change has been registered.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Models;
using Lucy.Core.CI.Models;

namespace Lucy.Core.CI.Services.LucyApi
{
    public interface IDiaperChangeService : IDisposable
    {
        /// <summary>
        /// Add and update return a CrudResult, while delete and restore return only the response.
        /// </summary>
        Task<ResponseData<CrudResult>> AddDiaperChangeAsync(DiaperChange change);
        Task<ResponseData<CrudResult>> UpdateDiaperChangeAsync(DiaperChange change);
        Task<ResponseData> DeleteDiaperChangeAsync(DiaperChange change);
        Task<ResponseData> RestoreDiaperChangeAsync(DiaperChange change);
        Task<ResponseData<IList<DiaperChange>>> GetRecentChangesAsync();
        Task<ResponseData<IList<DiaperChange>>> GetDiaperChangesAsync(DateTime startDateTime);
        Task<ResponseData> SendMonthlyReportAsync(MonthlyReport monthlyReport);
        Task<ResponseData<bool>> HasDiaperChangeBeenRegisteredAsync();
    }
}
