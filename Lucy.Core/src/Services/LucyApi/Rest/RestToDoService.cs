using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Braritra.Shared.Rest.Models;
using Braritra.Shared.Rest.Services;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.LucyApi.Rest;
using Lucy.Core.CI;
using Newtonsoft.Json;

namespace Lucy.Core.Services.LucyApi.Rest
{
    public class RestToDoService : RestLucyService, IToDoService
    {
        protected override string RelativeUri => "todo/";

        public RestToDoService(ISecurityManager securityManager, IHttpMessageHandlerFactory httpMessageHandlerFactory, ILogService logService, LucyContext lucyContext)
            : base(securityManager, httpMessageHandlerFactory, logService)
        {
            Client.DefaultRequestHeaders.Add("X-ClientId", lucyContext.UserId.ToString());
        }

        public Task<ResponseData<IList<ToDoModel>>> GetToDosAsync()
        {
            return SendAsync<IList<ToDoModel>>(HttpMethod.Get, "gettodos", null, true, TryGetToDosResult);
        }

        public Task<ResponseData<CrudResult>> AddToDoAsync(ToDo toDo)
        {
            return PostAsync<CrudResult>("addtodo", toDo);
        }

        public async Task<ResponseData<CrudResult>> UpdateToDoAsync(ToDo toDo)
        {
            ResponseData<object> result = await PutAsync<object>("updatetodo", toDo);
            return new ResponseData<CrudResult>
            {
                Error = result.Error,
                Value = new CrudResult { Id = toDo.ToDoId },
                Source = result.Source
            };
        }

        public Task<ResponseData> ChangeDoneStatusAsync(int? toDoId, bool done)
        {
            var model = new
            {
                ToDoId = toDoId,
                Done = done
            };

            return PutAsync("changedonestatus", model);
        }

        public Task<ResponseData> DeleteToDoAsync(int? toDoId)
        {
            return DeleteAsync($"deletetodo?id={toDoId}");
        }

        public Task<ResponseData> RestoreToDoAsync(ToDo toDo)
        {
            return PutAsync($"restoretodo?id={toDo.ToDoId}");
        }

        public Task<ResponseData<IList<ToDoModel>>> GetToDoCardAsync()
        {
            // The offset is taken for the current local time, so daylight saving is included.
            // TimeSpan formatting turns +2 hours into "02:00:00" and -5 hours into "-05:00:00".
            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            return GetAsync<IList<ToDoModel>>($"gettodocarddata?timeZoneOffset={offset}");
        }

        /// <summary>
        /// A 404 returns true with a null list, any other non-success status returns false, and a
        /// success deserializes the body as a list of to-dos.
        /// </summary>
        private bool TryGetToDosResult(HttpResponseMessage response, JsonTextReader json, out IList<ToDoModel> result)
        {
            result = null;
            if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return true;
            }

            if (!response.IsSuccessStatusCode)
            {
                return false;
            }

            result = Serializer.Deserialize<IList<ToDoModel>>(json);
            return true;
        }
    }
}
