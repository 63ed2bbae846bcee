/*
 * Cache that stores each value as a JSON string in Xamarin.Essentials Preferences under its key.
 * Values outlive the process because Preferences keeps them.
 */
using System;
using Braritra.Shared.Rest.Services;
using Xamarin.Essentials;
using Newtonsoft.Json;

namespace Lucy.Core.Services.Cache
{
    public class CacheService : ICacheService
    {
        public void Add<T>(string key, T data, TimeSpan expireIn)
        {
            Preferences.Set(key, Serialize(data));
        }

        public void Clear()
        {
            // Preferences.Clear empties the app's default preference store, so it removes every
            // key there, including keys this class did not write.
            Preferences.Clear();
        }

        public void Empty(string key)
        {
            Preferences.Remove(key);
        }

        /// <summary>
        /// A missing key makes Preferences.Get return the null default, and that null becomes
        /// default(T).
        /// </summary>
        public T Get<T>(string key)
        {
            string serialized = Preferences.Get(key, null);

            return Deserialize<T>(serialized);
        }

        public bool IsExpired(string key)
        {
            return false;
        }

        private static T Deserialize<T>(string stringValue)
        {
            if (stringValue == null)
            {
                return default;
            }

            return JsonConvert.DeserializeObject<T>(stringValue);
        }

        private static string Serialize<T>(T value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
