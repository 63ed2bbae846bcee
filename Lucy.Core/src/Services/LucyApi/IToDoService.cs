/*
 * Declares asynchronous to-do calls: listing, adding, updating, marking done, deleting and
 * restoring to-dos, plus a separate card list. Add and update return a CrudResult, while
 * done-status changes and deletes take only a nullable id, not the whole item.
 */
namespace Lucy.Core.Services.LucyApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Lucy.Core.Common.Models;
    using Braritra.Shared.Rest.Models;

    public interface IToDoService : IDisposable
    {
        Task<ResponseData<IList<ToDoModel>>> GetToDosAsync();

        Task<ResponseData<CrudResult>> AddToDoAsync(ToDo toDo);

        Task<ResponseData<CrudResult>> UpdateToDoAsync(ToDo toDo);

        Task<ResponseData> ChangeDoneStatusAsync(int? toDoId, bool done);

        Task<ResponseData> DeleteToDoAsync(int? toDoId);

        Task<ResponseData> RestoreToDoAsync(ToDo toDo);

        Task<ResponseData<IList<ToDoModel>>> GetToDoCardAsync();
    }
}
