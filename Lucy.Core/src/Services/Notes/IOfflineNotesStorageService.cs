/*
 * Declares a settable list of offline notes with calls to add one note and sync, to sync all, and
 * to clear them. Both sync calls accept a cancellation token.
 */
namespace Lucy.Core.Services.Notes
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Lucy.Core.Common.Models;

    public interface IOfflineNotesStorageService
    {
        IList<Note> OfflineNotes { get; set; }

        Task AddOfflineNoteAndSync(Note note, CancellationToken cancellationToken);

        Task SyncOfflineNotes(CancellationToken cancellationToken);

        void ClearAllNotes();
    }
}
