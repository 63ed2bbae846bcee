/*
 * REST client for notebook endpoints under "notebook/", sending the X-ClientId header taken from
 * LucyContext when the service is built. Note lists are fetched in pages keyed by the last note
 * seen, through a parser that treats 404 as success with a null list. Update responses are turned
 * into a CrudResult that carries the note's own id. Delete, vote and restore calls pass the note
 * id in the query string.
 */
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
    public class RestNotebookService : RestLucyService, INotebookService
    {
        protected override string RelativeUri => "notebook/";

        public RestNotebookService(ISecurityManager securityManager, IHttpMessageHandlerFactory httpMessageHandlerFactory, ILogService logService, LucyContext lucyContext)
            : base(securityManager, httpMessageHandlerFactory, logService)
        {
            Client.DefaultRequestHeaders.Add("X-ClientId", lucyContext.UserId.ToString());
        }

        /// <summary>
        /// Keyset paging: count 20 with no item requests "getnotebookitems?count=20", the first
        /// page. Count 20 with an item whose Id is 57 requests
        /// "getnotebookitems?count=20&amp;lastId=57".
        /// </summary>
        public Task<ResponseData<IList<NoteModel>>> GetNotebookItemsAsync(int count, NoteModel item)
        {
            string uri = $"getnotebookitems?count={count}";
            if (item == null)
            {
                return GetAsync(uri);
            }

            uri += $"&lastId={item.Id}";
            return GetAsync(uri);
        }

        private Task<ResponseData<IList<NoteModel>>> GetAsync(string uri)
        {
            //GET needs a special result parser because it uses list type as model
            return SendAsync<IList<NoteModel>>(HttpMethod.Get, uri, null, true, TryGetNotesResult);
        }

        public Task<ResponseData> SendNotesListAsync(IEnumerable<Note> notes)
        {
            return PutAsync("addnotes", notes);
        }

        public Task<ResponseData<CrudResult>> SendNoteAsync(Note note)
        {
            return PostAsync<CrudResult>("addnote", note);
        }

        /// <summary>
        /// The update response body is ignored. Error and Source are copied, so callers check
        /// success as usual. The CrudResult Id is always the note's own NoteId, even when the call
        /// failed.
        /// </summary>
        public async Task<ResponseData<CrudResult>> UpdateNoteAsync(Note note)
        {
            ResponseData<object> result = await PutAsync<object>("updatenote", note);
            return new ResponseData<CrudResult>
            {
                Error = result.Error,
                Source = result.Source,
                Value = new CrudResult { Id = note.NoteId }
            };
        }

        /// <summary>
        /// The note must be non-null, since its NoteId is read while the URI is built.
        /// </summary>
        public Task<ResponseData> DeleteNoteAsync(Note note)
        {
            return DeleteAsync($"deletenote?id={note.NoteId}");
        }

        public Task<ResponseData> UpvoteNoteAsync(Note note)
        {
            return PostAsync($"addvote?noteId={note.NoteId}");
        }

        public Task<ResponseData> DownvoteNoteAsync(Note note)
        {
            return DeleteAsync($"removevote?noteId={note.NoteId}");
        }

        public Task<ResponseData> RestoreNoteAsync(Note note)
        {
            return PutAsync($"restorenote?id={note.NoteId}");
        }

        /// <summary>
        /// A 404 returns true with a null list, any other non-success status returns false, and a
        /// success deserializes the body as a list of notes.
        /// </summary>
        private bool TryGetNotesResult(HttpResponseMessage response, JsonTextReader json, out IList<NoteModel> result)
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

            result = Serializer.Deserialize<IList<NoteModel>>(json);
            return true;
        }
    }
}
