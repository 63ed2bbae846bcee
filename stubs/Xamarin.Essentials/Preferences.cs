// Stand-in for Xamarin.Essentials (not served by NuGet here): key/value preferences stored in preferences.json in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The store is $LUCY_DATA/preferences.json, or Lucy/preferences.json under the user's local application data
    /// when LUCY_DATA is not set. The variable is read on every call, and the file is read and written on every call.
    /// </summary>
    public static class Preferences
    {
        private const string FileName = "preferences.json";

        private static readonly object _lock = new object();

        public static string Get(string key, string defaultValue)
        {
            CheckKey(key);
            lock (_lock)
            {
                return Load().TryGetValue(key, out var value) ? value : defaultValue;
            }
        }

        /// <summary>Stores the value; a null value removes the key.</summary>
        public static void Set(string key, string value)
        {
            CheckKey(key);
            lock (_lock)
            {
                var values = Load();
                if (value == null)
                {
                    if (!values.Remove(key))
                    {
                        return;
                    }
                }
                else
                {
                    values[key] = value;
                }

                Save(values);
            }
        }

        public static void Remove(string key)
        {
            Set(key, null);
        }

        public static void Clear()
        {
            lock (_lock)
            {
                var path = FilePath(FileName);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        internal static void CheckKey(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
        }

        private static string FilePath(string fileName)
        {
            var folder = Environment.GetEnvironmentVariable("LUCY_DATA");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Lucy");
            }

            return Path.Combine(folder, fileName);
        }

        internal static Dictionary<string, string> Load(string fileName = FileName)
        {
            var path = FilePath(fileName);
            if (!File.Exists(path))
            {
                return new Dictionary<string, string>();
            }

            try
            {
                return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                    ?? new Dictionary<string, string>();
            }
            catch (JsonException)
            {
                // An unreadable file counts as empty; the next Set rewrites it.
                return new Dictionary<string, string>();
            }
        }

        /// <summary>Writes the values; a file made here gets the given mode (the umask's default when none).</summary>
        internal static void Save(Dictionary<string, string> values, string fileName = FileName, UnixFileMode? mode = null)
        {
            var path = FilePath(fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            // Written beside and moved over, so a crash mid-write leaves the old file.
            var temporaryPath = path + ".tmp";
            var options = new FileStreamOptions { Mode = FileMode.Create, Access = FileAccess.Write, UnixCreateMode = mode };
            using (var writer = new StreamWriter(temporaryPath, options))
            {
                writer.Write(JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
            }

            File.Move(temporaryPath, path, true);
        }
    }
}
