/*
 * Declares asynchronous notebook calls: fetching a count of items relative to a given NoteModel,
 * sending notes singly or as a list, updating, deleting, restoring and voting on them. Single
 * sends and updates return a CrudResult; the rest return a bare ResponseData.
 */
namespace Lucy.Core.Services.LucyApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Lucy.Core.Common.Models;
    using Braritra.Shared.Rest.Models;

    public interface INotebookService : IDisposable
    {
        Task<ResponseData<IList<NoteModel>>> GetNotebookItemsAsync(int count, NoteModel item);

        Task<ResponseData> SendNotesListAsync(IEnumerable<Note> notes);

        Task<ResponseData<CrudResult>> SendNoteAsync(Note note);

        Task<ResponseData<CrudResult>> UpdateNoteAsync(Note note);

        Task<ResponseData> DeleteNoteAsync(Note note);

        Task<ResponseData> RestoreNoteAsync(Note note);

        Task<ResponseData> UpvoteNoteAsync(Note note);

        Task<ResponseData> DownvoteNoteAsync(Note note);
    }
}
