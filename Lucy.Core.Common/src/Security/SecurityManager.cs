/*
 * Keeps the signed-in user as a LucyPrincipal and saves its tokens through local settings.
 * Initialize sets User from the saved identity, or an empty unauthenticated one.
 * RefreshAccessToken reads User without a null check, so Initialize or a login must come first.
 * Logins build a new identity from an authentication result and save it. Logout replaces User with
 * an empty identity and clears storage. Concurrent token refreshes share one task guarded by a
 * lock, and the refreshed identity replaces User but keeps its Profile.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Threading;
using System.Threading.Tasks;
using Lucy.Core.Common.Messages;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services;
using Lucy.Core.Common.Services.LucyApi;
using Lucy.Core.Common.Services.Storage;
using Lucy.Core.Common.Utilities;
using Braritra.Shared.Logging;
using MvvmCross.Plugin.Messenger;

namespace Lucy.Core.Common.Security
{
    public class SecurityManager : ISecurityManager, ISecurityContext
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly ILocalSettings _localSettings;
        private readonly ILogService _logService;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Set by the first Initialize call, so later calls keep the current User.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// The refresh in flight. Callers reuse it until it completes, and it is read and replaced
        /// only under _refreshTokenLock.
        /// </summary>
        private Task _refreshTokenTask;
        private readonly object _refreshTokenLock = new object();

        /// <summary>
        /// The authentication service and local settings are required; the log service and
        /// messenger are not checked for null.
        /// </summary>
        public SecurityManager(IAuthenticationService authenticationService, ILocalSettings localSettings, ILogService logService, IMvxMessenger messenger)
        {
            _authenticationService = authenticationService ?? throw new ArgumentNullException(nameof(authenticationService));
            _localSettings = localSettings ?? throw new ArgumentNullException(nameof(localSettings));
            _logService = logService;
            _messenger = messenger;
        }

        public LucyPrincipal User { get; private set; }

        public async Task RefreshAccessToken(CancellationToken cancellationToken)
        {
            lock (_refreshTokenLock)
            {
                // A completed task is replaced whether it succeeded or faulted, so the next call
                // after a failure starts a new refresh.
                if (_refreshTokenTask == null || _refreshTokenTask.IsCompleted)
                {
                    _refreshTokenTask = RefreshAccessTokenPrivate(cancellationToken);
                }
            }

            // WhenAny returns whichever of the shared refresh or the cancellation task finished
            // first, and the second await surfaces its outcome. A caller that stops waiting does
            // not stop the shared refresh.
            await await Task.WhenAny(_refreshTokenTask, cancellationToken.WhenCanceled());
        }

        private async Task RefreshAccessTokenPrivate(CancellationToken cancellationToken)
        {
            var identity = User.Identity;

            // The empty identity set by Logout, or by Initialize when nothing was saved, is not
            // authenticated.
            if (!identity.IsAuthenticated)
            {
                throw new InvalidOperationException("Cannot refresh token because user has not authenticated yet");
            }

            var tokenRefreshResult = await _authenticationService.RefreshAccessTokenAsync(identity.RefreshToken);

            // If a login or Logout replaced User during the call, the names differ. The result is
            // then discarded and the newer identity is kept.
            if (identity.Name != User.Identity.Name)
            {
                throw new InvalidOperationException("Identity has changed while refreshing access token");
            }

            identity = new LucyIdentity(User.Identity.Name, tokenRefreshResult.IdToken, tokenRefreshResult.AccessToken, tokenRefreshResult.RefreshToken);
            // A new principal is built rather than changing the old one, and Profile is copied
            // across because it is not part of the identity.
            User = new LucyPrincipal(identity) { Profile = User.Profile };

            // Saving the new tokens lets the next Initialize restore them.
            await SaveCurrentIdentity();
        }

        public void Initialize()
        {
            if (_initialized)
            {
                return;
            }

            _initialized = true;

            // GetCurrentIdentity blocks on storage; when nothing is saved, an empty identity is
            // used, which is not authenticated.
            var identity = GetCurrentIdentity() ?? new LucyIdentity();

            this.User = new LucyPrincipal(identity);
        }

        public async Task LoginAsync(string userName, string password)
        {
            if (userName == null)
            {
                throw new ArgumentNullException(nameof(userName));
            }

            if (password == null)
            {
                throw new ArgumentNullException(nameof(password));
            }

            // The authentication call runs on the thread pool. Its result is stored as returned,
            // and the LucyIdentity constructor throws if its ID, access or refresh token is null.
            var result = await Task.Run(() => _authenticationService.AuthenticateAsync(userName, password));

            await StoreCredentials(result, userName);
        }

        public async Task LoginAsync(AuthenticationResult result, string userName)
        {
            // Skips the authentication call and stores the given result directly.
            await StoreCredentials(result, userName);
        }

        private async Task StoreCredentials(AuthenticationResult result, string userName)
        {
            // User is replaced before saving because SaveCurrentIdentity reads the tokens back
            // from User.
            this.User = new LucyPrincipal(new LucyIdentity(userName, result.IdToken, result.AccessToken, result.RefreshToken));

            await SaveCurrentIdentity();
        }

        public void UpdateUsername(string username)
        {
            // Without a loaded profile nothing changes and no message is published.
            if (User?.Profile == null)
            {
                return;
            }

            User.Profile.DisplayName = username;
            _messenger.Publish(new UsernameChangedMessage(this));
        }

        public void Logout()
        {
            // User is reset before storage is cleared, so the in-memory state is logged out even
            // if clearing throws.
            this.User = new LucyPrincipal(new LucyIdentity());
            DeleteCurrentIdentity();
        }

        protected void DeleteCurrentIdentity()
        {
            _localSettings.ClearIdentity();
        }

        protected LucyIdentity GetCurrentIdentity()
        {
            // Runs the async read on the thread pool and blocks on Result, so a failure arrives
            // wrapped in AggregateException. A saved entry with any null field makes the
            // LucyIdentity constructor throw.
            var localIdentity = Task.Run(() => _localSettings.GetIdentityAsync()).Result;
            if (localIdentity == null)
            {
                return null;
            }

            return new LucyIdentity(localIdentity.UserName, localIdentity.IdToken, localIdentity.AccessToken, localIdentity.RefreshToken);
        }

        protected Task SaveCurrentIdentity()
        {
            var identity = User.Identity;

            // The raw ID token string, the access and refresh tokens and the name are all that
            // GetCurrentIdentity needs to rebuild the identity.
            var localIdentity = new LocalIdentity
            {
                AccessToken = identity.AccessToken,
                RefreshToken = identity.RefreshToken,
                IdToken = identity.IdToken.RawData,
                UserName = identity.Name
            };

            // Only an exception thrown while starting SetIdentityAsync is caught and logged, and
            // then a completed task is returned; a failure inside the returned task reaches the
            // caller that awaits it.
            try
            {
                return _localSettings.SetIdentityAsync(localIdentity);
            }
            catch (Exception ex)
            {
                _logService.Warn(ex, "Set Identity failed");
            }

            return Task.CompletedTask;
        }

    }
}
