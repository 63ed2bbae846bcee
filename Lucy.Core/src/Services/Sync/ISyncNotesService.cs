/*
 * Declares synchronous initialize, restart and stop controls for note syncing.
 */
namespace Lucy.Core.Services.Sync
{
    public interface ISyncNotesService
    {
        void Initialize();

        void RestartSyncNotes();

        void StopSyncNotes();
    }
}
