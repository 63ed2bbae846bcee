/*
 * Wraps data fetches so failures come back as values instead of exceptions, and layers a key-based
 * cache over them. The generic SendRequestAsync runs the fetch, marks the result Live on success
 * and stores any exception as the result's Error. GetCachedAsync and GetCachedByAppendingAsync
 * both fetch through it and then update CacheService under the given key. GetCachedAsync serves
 * unexpired entries without fetching and falls back to the stored value when a fetch fails.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Braritra.Shared.Rest.Models;
using Braritra.Shared.Rest.Services;

namespace Braritra.Shared.Rest
{
    public class DataService
    {
        protected readonly ICacheService CacheService;
        protected readonly ILogService LogService;

        protected DataService(ICacheService cacheService, ILogService logService)
        {
            CacheService = cacheService;
            LogService = logService;
        }

        /// <summary>
        /// Fetches a page of items and appends it to the list cached under key, starting from an
        /// empty list if none is stored. The caller gets only the newly fetched items, not the
        /// merged list: with 3 items cached and 2 fetched, the cache ends up holding 5 and the
        /// result holds 2. A failed fetch returns at once and leaves the cache untouched.
        /// </summary>
        protected async Task<ResponseData<IList<TResult>>> GetCachedByAppendingAsync<TResult>(Func<CancellationToken, Task<IList<TResult>>> fetchOperation, string key, TimeSpan expiresIn, CancellationToken token = default)
        {
            var ret = await SendRequestAsync(fetchOperation, token);

            if (!ret.IsSuccessful)
                return ret;

            var cachedData = CacheService.Get<IList<TResult>>(key) ?? new List<TResult>();

            foreach (var data in ret.Value)
                cachedData.Add(data);

            CacheService.Add(key, cachedData, expiresIn);
            LogService.Info($"CACHE appended {key}");

            return ret;
        }

        protected async Task<ResponseData<TResult>> GetCachedAsync<TResult>(Func<CancellationToken, Task<TResult>> fetchOperation, string key, TimeSpan expiresIn, bool forceRefresh, CancellationToken token = default)
        {
            var result = new ResponseData<TResult> {Source = DataSource.Cached};

            // forceRefresh skips the cache even when the entry is still fresh.
            if (!forceRefresh && !CacheService.IsExpired(key))
            {
                result.Value = CacheService.Get<TResult>(key);
                LogService.Info($"CACHE hit {key}");
                return result;
            }

            result = await SendRequestAsync(fetchOperation, token);
            if (!result.IsSuccessful)
            {
                // On failure, the stored value is returned even if it has expired, alongside the
                // fetch's Error.
                result.Value = CacheService.Get<TResult>(key);

                if (result.Value != null)
                    LogService.Info($"CACHE fallback {key}");
                else
                    LogService.Info($"CACHE fallback failed {key}");

                return result;
            }

            if (result.Value != null)
            {
                CacheService.Add(key, result.Value, expiresIn);
                LogService.Info($"CACHE stored {key}");
            }
            else
            {
                // A successful fetch that yields null clears the entry, so stale data is not
                // served later.
                CacheService.Empty(key);
            }

            return result;
        }

        protected async Task<ResponseData<TResult>> SendRequestAsync<TResult>(Func<CancellationToken, Task<TResult>> fetchOperation, CancellationToken token = default)
        {
            // Starts as Cached and switches to Live only once the fetch completes without
            // throwing.
            var result = new ResponseData<TResult> {Source = DataSource.Cached};

            try
            {
                result.Value = await Task.Run(() => fetchOperation(token), token);
                result.Source = DataSource.Live;
            }
            catch (Exception ex)
            {
                result.Error = ex;
            }

            return result;
        }

        /// <summary>
        /// Same error capture for operations with no result value, without Task.Run or a Source.
        /// </summary>
        protected async Task<ResponseData> SendRequestAsync(Func<CancellationToken, Task> fetchOperation, CancellationToken token = default)
        {
            var result = new ResponseData();

            try
            {
                await fetchOperation(token);
            }
            catch (Exception ex)
            {
                result.Error = ex;
            }

            return result;
        }
    }
}
