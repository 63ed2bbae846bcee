/*
 * A keyed cache where each entry is given an expiry span when added; entries can be removed
 * singly, checked for expiry, or cleared.
 */
using System;

namespace Braritra.Shared.Rest.Services
{
    /// <summary>
    /// Cache Service
    /// </summary>
    public interface ICacheService
    {
        T Get<T>(string key);

        void Add<T>(string key, T data, TimeSpan expireIn);

        void Empty(string key);

        bool IsExpired(string key);

        void Clear();
    }
}
