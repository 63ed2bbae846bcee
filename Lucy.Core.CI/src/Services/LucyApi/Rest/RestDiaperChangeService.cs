/*
 * Client for the diaper change endpoints under the diaperchange/ relative path. Each public method
 * maps one operation to a named endpoint and returns the base class's ResponseData wrapper. Every
 * request from an instance carries the current user's id in an X-ClientId header, which the
 * constructor sets once. The date-bound reads send the device's local UTC offset with the query.
 * The two list reads pass their own response callbacks to SendAsync, and these callbacks decide
 * how a 404 or any other status becomes a value.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using static System.TimeZoneInfo;
using Braritra.Shared.Logging;
using Braritra.Shared.Rest.Models;
using Braritra.Shared.Rest.Services;
using Lucy.Core.CI.Models;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.LucyApi.Rest;
using Newtonsoft.Json;

namespace Lucy.Core.CI.Services.LucyApi.Rest
{
    /// <summary>
    /// Diaper change service.
    /// </summary>
    public class RestDiaperChangeService : RestLucyService, IDiaperChangeService
    {
        readonly TimeSpan _cacheExpiration = TimeSpan.Zero;

        /// <inheritdoc />
        protected override string RelativeUri => "diaperchange/";

        /// <inheritdoc />
        public RestDiaperChangeService(
            ISecurityManager securityManager, IHttpMessageHandlerFactory httpMessageHandlerFactory, ILogService logService, LucyContext lucyContext) :
            base(securityManager, httpMessageHandlerFactory, logService)
        {
            // The header goes on the client's default headers, so it is attached to every later
            // request made through Client, including those sent by the base helpers. The user id
            // is turned into a string once here, so a later change to lucyContext.UserId is not
            // picked up.
            Client.DefaultRequestHeaders.Add("X-ClientId", lucyContext.UserId.ToString());
        }

        /// <summary>
        /// Adds the diaper change.
        /// </summary>
        /// <returns>The diaper change.</returns>
        /// <param name="change">Change.</param>
        public Task<ResponseData<CrudResult>> AddDiaperChangeAsync(DiaperChange change) =>
            PostAsync<CrudResult>("adddiaperchange", change);

        /// <summary>
        /// Updates the diaper change.
        /// </summary>
        /// <returns>The diaper change.</returns>
        /// <param name="change">Change.</param>
        public async Task<ResponseData<CrudResult>> UpdateDiaperChangeAsync(DiaperChange change)
        {
            // The PUT body is read as a bool, but only its Error and Source are carried over. The
            // returned Value is always built from the caller's DiaperChangeId, even when Error is
            // set, so callers must check Error rather than Value to detect a failure.
            var responseData = await PutAsync<bool>("updatediaperchange", change);
            return new ResponseData<CrudResult>
                   {
                       Error = responseData.Error,
                       Value = new CrudResult {Id = change.DiaperChangeId},
                       Source = responseData.Source
                   };
        }

        /// <summary>
        /// Deletes the diaper change.
        /// </summary>
        /// <returns>The diaper change.</returns>
        /// <param name="change">Change.</param>
        public Task<ResponseData> DeleteDiaperChangeAsync(DiaperChange change) =>
            DeleteAsync($"deletediaperchange?id={change.DiaperChangeId}");


        /// <summary>
        /// Restores the diaper change.
        /// </summary>
        /// <returns></returns>
        /// <param name="change">Change.</param>
        public Task<ResponseData> RestoreDiaperChangeAsync(DiaperChange change) =>
            PutAsync($"restorediaperchange?id={change.DiaperChangeId}");

        /// <summary>
        /// Gets today's changes.
        /// </summary>
        /// <returns>Today's changes.</returns>
        public async Task<ResponseData<IList<DiaperChange>>> GetRecentChangesAsync()
        {
            // The offset is the local one at the current moment, formatted by TimeSpan.ToString.
            // For example, UTC+2 yields timeZoneOffset=02:00:00 and UTC-5 yields -05:00:00.
            var url = $"gettodayschanges?timeZoneOffset={Local.GetUtcOffset(DateTime.Now)}";

            // The callback maps a 404 to an empty list rather than null, so a day without changes
            // does not produce a null list from that path.
            var result = await SendAsync<IList<DiaperChange>>(HttpMethod.Get, url, null, true, TryGetRecentChanges);

            // A null Value is passed through unchanged, for example when the body deserializes
            // from JSON null.
            if (result.Value == null)
            {
                return result;
            }

            foreach (var change in result.Value)
            {
                // Every entry from this endpoint is flagged as reported by the change indicator,
                // overriding what the server sent. DiaperChangeItem reads this flag to derive its
                // ReportedByChangeIndicator and TrackedAlready values.
                change.ReportedByChangeIndicator = true;
            }

            return result;
        }

        /// <summary>
        /// Gets the diaper changes.
        /// </summary>
        /// <returns>The diaper changes.</returns>
        /// <param name="startDateTime">Start date.</param>
        public Task<ResponseData<IList<DiaperChange>>> GetDiaperChangesAsync(DateTime startDateTime)
        {
            // The date and the offset both come from startDateTime, so the offset is the one in
            // force on that date. It can differ from today's offset across a daylight saving
            // change.
            var (date, timeZone) = PrepareArguments(startDateTime);

            var url = $"getdiaperchanges?startDate={date}&timeZoneOffset={timeZone}";

            // Unlike the recent-changes read, a 404 here leaves Value null instead of giving an
            // empty list.
            return SendAsync<IList<DiaperChange>>(HttpMethod.Get, url, null, true, TryGetDiaperChanges);
        }

        /// <summary>
        /// Sends the monthly report.
        /// </summary>
        /// <returns>The monthly report.</returns>
        /// <param name="monthlyReport">Monthly report.</param>
        public Task<ResponseData> SendMonthlyReportAsync(MonthlyReport monthlyReport) =>
            PostAsync("getmonthlyreport", monthlyReport);

        /// <summary>
        /// Checks if the user have any registered changes.
        /// </summary>
        /// <returns><c>true</c>, if user has recorded changes, <c>false</c> otherwise.</returns>
        public Task<ResponseData<bool>> HasDiaperChangeBeenRegisteredAsync()
        {
            // Uses the offset at the current moment, as GetRecentChangesAsync does, not the offset
            // for a specific date.
            var url = $"hasdiaperchangebeenregistered?timeZoneOffset={Local.GetUtcOffset(DateTime.Now)}";
            return GetAsync<bool>(url);
        }

        (string, string) PrepareArguments(DateTime date)
        {
            // Quoting the hyphens keeps them literal, and the month and day are zero-padded to two
            // digits each.
            var dateString = date.ToString("yyyy'-'MM'-'dd");
            // TimeSpan.ToString gives [-]hh:mm:ss, for example 01:00:00 for UTC+1.
            var timeZone = Local.GetUtcOffset(date).ToString();
            return (dateString, timeZone);
        }

        /// <summary>
        /// Response callback for the recent-changes read. A 404 counts as handled with an empty
        /// list, and any other non-success status returns false with the empty list still in
        /// result. A success status deserializes the JSON body with the inherited Serializer.
        /// </summary>
        bool TryGetRecentChanges(HttpResponseMessage response, JsonTextReader json, out IList<DiaperChange> result)
        {
            // The out parameter must be set on every return path, and this default is also the
            // value a 404 produces.
            result = new List<DiaperChange>();

            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return true;
            }

            if (!response.IsSuccessStatusCode)
            {
                return false;
            }

            result = Serializer.Deserialize<IList<DiaperChange>>(json);
            return true;
        }

        /// <summary>
        /// Handles statuses the same way as TryGetRecentChanges, except that the default and the
        /// 404 result are null instead of an empty list.
        /// </summary>
        bool TryGetDiaperChanges(HttpResponseMessage response, JsonTextReader json, out IList<DiaperChange> result)
        {
            result = null;

            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return true;
            }

            if (!response.IsSuccessStatusCode)
            {
                return false;
            }

            result = Serializer.Deserialize<IList<DiaperChange>>(json);
            return true;
        }
    }
}
