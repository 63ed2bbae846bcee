/*
 * Keeps notes that have not been sent yet in an in-memory list, mirrored as JSON in
 * Xamarin.Essentials Preferences under "CrudResult", and pushes them to the notebook service. The
 * list is loaded lazily from preferences on first access. Every add rewrites the whole stored
 * JSON. A sync sends a snapshot, and on success it clears storage but keeps any notes added while
 * the request was in flight.
 */
using Braritra.Shared.Logging;
using Lucy.Core.Common.Models;
using Lucy.Core.Services.LucyApi;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Lucy.Core.Services.Notes
{
    /// <summary>
    /// Class representing offline notes storage
    /// </summary>
    public class OfflineNotesStorageService : IOfflineNotesStorageService
    {
        private readonly INotebookService _notebookService;
        private readonly ILogService _logService;
        private IList<Note> _offlineNotes;
        /// <summary>
        /// A null field means "reload from preferences on next read", so assigning null forces a
        /// reload.
        /// </summary>
        public IList<Note> OfflineNotes { get => _offlineNotes ?? (_offlineNotes = GetOfflineNotesFromPreferences()); set => _offlineNotes = value; }

        public OfflineNotesStorageService(INotebookService notebookService, ILogService logService)
        {
            _notebookService = notebookService;
            _logService = logService;
        }

        /// <inheritdoc cref="IOfflineNotesStorageService.AddOfflineNoteAndSync"/>
        public async Task AddOfflineNoteAndSync(Note note, CancellationToken cancellationToken)
        {
            AddOfflineNote(note);
            await SyncOfflineNotes(cancellationToken);
        }

        /// <inheritdoc cref="IOfflineNotesStorageService.SyncOfflineNotes"/>
        public async Task SyncOfflineNotes(CancellationToken cancellationToken)
        {
            // A copy is taken so notes added during the await below do not change what is sent or
            // what is counted as sent.
            var offlineNotes = OfflineNotes.ToList();
            if (offlineNotes.Any() == true)
            {
                var result = await _notebookService.SendNotesListAsync(offlineNotes);
                if (!result.IsSuccessful)
                {
                    // On failure every note stays stored for a later sync, and nothing is retried
                    // here.
                    return;
                }

                // Except uses Note's default equality and also drops duplicates within the
                // remaining notes.
                var notesAddedMeanwhile = OfflineNotes.Except(offlineNotes).ToList();
                // After the clear, OfflineNotes reloads from the emptied preferences as an empty
                // list, and only the notes added meanwhile are written back.
                ClearAllNotes();
                foreach (var note in notesAddedMeanwhile)
                {
                    AddOfflineNote(note);
                }
            }
        }

        /// <inheritdoc cref="IOfflineNotesStorageService.ClearAllNotes"/>
        public void ClearAllNotes()
        {
            OfflineNotes = null;
            Preferences.Remove("CrudResult");
        }

        #region Private methods
        /// <summary>
        /// Adds an offline note to the list of offline notes
        /// </summary>
        private void AddOfflineNote(Note note)
        {
            OfflineNotes.Add(note);
            // The full list is serialized on every add, so preferences always hold the complete
            // pending set.
            var serializedNotes = JsonConvert.SerializeObject(OfflineNotes, Formatting.Indented);
            Preferences.Set("CrudResult", serializedNotes);
        }

        /// <summary>
        /// Gets notes saved in the preferences
        /// </summary>
        private IList<Note> GetOfflineNotesFromPreferences()
        {
            string serializedNotes = Preferences.Get("CrudResult", string.Empty);
            // A missing or empty entry yields a new empty list and no error.
            if (string.IsNullOrEmpty(serializedNotes))
            {
                return new List<Note>();
            }

            try
            {
                return JsonConvert.DeserializeObject<List<Note>>(serializedNotes);
            }
            catch (Exception e)
            {
                // Unreadable JSON is logged and treated as empty. The stored text stays as it is
                // until the next add or clear overwrites it.
                _logService.Warn("Get offline notes from preferences failed", e);
                return new List<Note>();
            }
        }
        #endregion
    }
}
