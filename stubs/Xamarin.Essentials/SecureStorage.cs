// Stand-in for Xamarin.Essentials' SecureStorage (not served by NuGet here): the phone encrypts these values with a key
// in its keystore; this console "phone" keeps them in secure_storage.json in the data folder, apart from the
// preferences, in a file that only the user may read or write (mode 0600).
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private const string FileName = "secure_storage.json";

        private const UnixFileMode OwnerOnly = UnixFileMode.UserRead | UnixFileMode.UserWrite;

        private static readonly object _lock = new object();

        public static Task<string> GetAsync(string key)
        {
            // Only a null key throws here; Xamarin.Essentials also throws for an empty or blank
            // key.
            Preferences.CheckKey(key);
            lock (_lock)
            {
                return Task.FromResult(Preferences.Load(FileName).TryGetValue(key, out var value) ? value : null);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            Preferences.CheckKey(key);
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            lock (_lock)
            {
                var values = Preferences.Load(FileName);
                values[key] = value;
                Preferences.Save(values, FileName, OwnerOnly);
            }

            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            Preferences.CheckKey(key);
            lock (_lock)
            {
                var values = Preferences.Load(FileName);
                if (!values.Remove(key))
                {
                    return false;
                }

                Preferences.Save(values, FileName, OwnerOnly);
                return true;
            }
        }
    }
}
