/*
 * Retries sending offline notes in the background every 60 seconds until none remain. The loop
 * restarts when connectivity returns or the app comes to the foreground, and stops when the app
 * goes to the background. Initialize must be called first to subscribe to these messages. A static
 * semaphore shared by all instances serializes swapping the cancellation source and each send
 * attempt. A single CancellationTokenSource field ends the current loop when cancelled.
 */
using Braritra.Shared.Logging;
using Lucy.Core.Common.Messages;
using Lucy.Core.Common.Security;
using Lucy.Core.Services.Notes;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Lucy.Core.Services.Sync
{
    /// <summary>
    /// Service for synchronizing offline notes with Backend.
    /// </summary>
    public class SyncNotesService : ISyncNotesService
    {
        /// <summary>
        /// This is static with a count of 1, so across every instance only one thread at a time
        /// swaps the source or sends notes.
        /// </summary>
        private static readonly SemaphoreSlim SyncNotesSemaphore = new SemaphoreSlim(1, 1);

        private readonly IOfflineNotesStorageService _offlineNotesStorageService;
        private readonly IMvxMessenger _messenger;
        private readonly ISecurityManager _securityManager;
        private readonly ILogService _logService;
        /// <summary>
        /// The tokens are kept because MvvmCross messenger subscriptions are weak by default and
        /// end once their token is collected.
        /// </summary>
        private readonly IList<MvxSubscriptionToken> _messengerTokens = new List<MvxSubscriptionToken>();

        private TimeSpan RetryFrequency { get; } = TimeSpan.FromSeconds(60);
        private CancellationTokenSource _cancellationTokenSource;

        public SyncNotesService(IOfflineNotesStorageService offlineNotesStorageService, IMvxMessenger messenger, 
            ISecurityManager securityManager, ILogService logService)
        {
            _offlineNotesStorageService = offlineNotesStorageService;
            _messenger = messenger;
            _securityManager = securityManager;
            _logService = logService;
        }

        /// <inheritdoc cref="ISyncNotesService.Initialize"/>
        public void Initialize()
        {
            _messengerTokens.Add(_messenger.Subscribe<ConnectivityChangedMessage>(ConnectivityChanged));
            _messengerTokens.Add(_messenger.Subscribe<AppStateMessage>(AppStateChanged));
        }

        /// <inheritdoc cref="ISyncNotesService.RestartSyncNotes"/>
        public void RestartSyncNotes()
        {
            // The task is not awaited, so callers return immediately and any exception stays
            // inside the discarded task.
            Task.Run(RestartSyncNotesAsync);
        }

        /// <inheritdoc cref="ISyncNotesService.StopSyncNotes"/>
        public void StopSyncNotes()
        {
            // After Cancel, IsCancellationRequested stays true, so later calls skip this block and
            // a source is cancelled and disposed at most once.
            if (!(_cancellationTokenSource is null) && !_cancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    _cancellationTokenSource?.Cancel();
                    _cancellationTokenSource?.Dispose();
                }
                catch (ObjectDisposedException e)
                {
                    _logService.Warn(e, $"Stop sync notes failure.");
                }
            }
        }

        /// <summary>
        /// Restarts the synchronization of notes.
        /// </summary>
        private async Task RestartSyncNotesAsync()
        {
            // The semaphore is held only while the old loop is cancelled and a new source is
            // stored. The loop itself runs outside the semaphore, so a later restart can cancel
            // it.
            await SyncNotesSemaphore.WaitAsync();
            StopSyncNotes();
            // The local copy keeps this loop bound to its own token even after the field is
            // replaced by a newer restart.
            var cancellationTokenSource = _cancellationTokenSource = new CancellationTokenSource();
            SyncNotesSemaphore.Release();
            await StartSyncNotesAsync(cancellationTokenSource.Token);
        }

        /// <summary>
        /// Task which sends saved notes to Backend in a continuous loop .
        /// </summary>
        private async Task StartSyncNotesAsync(CancellationToken cancellationToken)
        {
            // The loop ends when its token is cancelled or the list is empty. A cancel during the
            // delay ends it through TaskCanceledException, not through this condition.
            while (!cancellationToken.IsCancellationRequested
               && _offlineNotesStorageService.OfflineNotes.Any())
            {
                await TrySendNotesAsync(cancellationToken);
                await Task.Delay(RetryFrequency, cancellationToken);
            }
        }

        /// <summary>
        /// Tries to send notes to backend.
        /// </summary>
        private async Task TrySendNotesAsync(CancellationToken cancellationToken)
        {
            // If the wait itself is cancelled, the exception is thrown outside the try, so it is
            // not logged and the semaphore is not released.
            await SyncNotesSemaphore.WaitAsync(cancellationToken);
            try
            {
                await _offlineNotesStorageService.SyncOfflineNotes(cancellationToken);
                if (!_offlineNotesStorageService.OfflineNotes.Any())
                {
                    // StopSyncNotes does not take the semaphore, so calling it while holding the
                    // semaphore cannot block. It cancels this loop's own source.
                    StopSyncNotes();
                }
            }
            catch (Exception e)
            {
                // Failures are only logged. The loop then goes on to the delay and tries again.
                _logService.Warn(e, $"Send notes failed");
            }
            finally
            {
                SyncNotesSemaphore.Release();
            }
        }

        #region Event Handlers

        /// <summary>
        /// Restarts the synchronization of notes after network connection change.
        /// </summary>
        private void ConnectivityChanged(ConnectivityChangedMessage message)
        {
            // Nothing restarts while there is no network access or while no notes are pending.
            if (message.NetworkAccess != NetworkAccess.None
                && _offlineNotesStorageService.OfflineNotes.Any())
            {
                RestartSyncNotes();
            }
        }

        /// <summary>
        /// Resume the syncronization or restarts if the app comes back to foreground
        /// </summary>
        private void AppStateChanged(AppStateMessage message)
        {
            if (!UserIsAuthenticated)
                return;

            // Going to the background stops the loop even with notes pending. Any other state
            // restarts it only if notes remain.
            if (message.AppState == Braritra.Shared.AppState.AppState.Background)
            {
                StopSyncNotes();
            }
            else if (_offlineNotesStorageService.OfflineNotes.Any())
            {
                RestartSyncNotes();
            }
        }
        #endregion
        /// <summary>
        /// The User and Identity values are read directly with no null checks.
        /// </summary>
        private bool UserIsAuthenticated => _securityManager.User.Identity.IsAuthenticated;
    }
}
