/*
 * Reads, creates, renames, leaves and hands over a family group through the "familygroup/" REST
 * endpoint. The constructor adds an X-ClientId header with the current user id to the client's
 * default headers. Writes post an anonymous object through the base PostAsync. Reads go through
 * GetAsync, or through SendAsync with a handler that decides how the response maps to a result.
 */
using Braritra.Shared.Logging;
using Braritra.Shared.Rest.Models;
using Braritra.Shared.Rest.Services;
using Lucy.Core.CI;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Models.Family;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.LucyApi.Rest;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Lucy.Core.Services.LucyApi.Rest
{
    public class RestFamilyGroupService : RestLucyService, IFamilyGroupService
    {
        private const string CacheKey = "family_members";
        private readonly TimeSpan _cacheExpiration = TimeSpan.FromDays(1);

        protected override string RelativeUri => "familygroup/";

        public RestFamilyGroupService(ISecurityManager securityManager, IHttpMessageHandlerFactory httpMessageHandlerFactory, ILogService logService, LucyContext lucyContext) : base(securityManager, httpMessageHandlerFactory, logService)
        {
            // The user id is read once here, so this instance keeps sending the id of the user who
            // was current at construction time.
            Client.DefaultRequestHeaders.Add("X-ClientId", lucyContext.UserId.ToString());
        }

        public Task<ResponseData<FamilyModel>> GetFamilyAsync()
        {
            // The handler reports 404 as handled (true) with a null FamilyModel, so a user without
            // a family is not turned into a failure. Any other non-success status returns false
            // and no result.
            return SendAsync<FamilyModel>(HttpMethod.Get, "getfamily", null, true, (HttpResponseMessage response, JsonTextReader json, out FamilyModel result) =>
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

                // The body is deserialized only after a success status.
                result = Serializer.Deserialize<FamilyModel>(json);

                return true;
            });
        }

        public Task<ResponseData> CreateFamilyAsync(string name)
        {
             var content = new { name };

             return PostAsync("createfamily", content);
        }

        public Task<ResponseData> UpdateFamilyAsync(string name)
        {
            // Unlike CreateFamilyAsync, a null name is rejected here before any request is made.
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            var content = new { name };

            return PostAsync("updatefamily", content);
        }

        public Task<ResponseData> RemoveFromFamily(int id)
        {
            // The current UI culture name (for example "en-US") is sent along with the id of the
            // member to remove.
            var request = new {appUserId = id, UICulture = CultureInfo.CurrentUICulture.Name};

            return PostAsync("removefromfamily", request);
        }

        public Task<ResponseData<LastUpdatedTimestamps>> GetLastUpdatedTimestamps()
        {
            return GetAsync<LastUpdatedTimestamps>("getlastupdatedtimestamps");
        }

        public Task<ResponseData> TransferOwnershipAsync(int targetAppUserId, bool leaveTeam)
        {
            var request = new { targetAppUserId, leaveTeam };

            return PostAsync("transferownership", request);
        }
    }
}
