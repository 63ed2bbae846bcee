using System;
using System.IO;
using System.Linq;

namespace Braritra.Shared.Logging
{
    public static class LogHelper
    {
        private const string LogFileName = "log-.txt";

        /// <summary>
        /// In the app's own data folder: on the phone its local application data; here the one named by LUCY_DATA, as for its settings.
        /// </summary>
        public static string LogFileDirectory => Path.Combine(AppDataDirectory, "logs");

        private static string AppDataDirectory
        {
            get
            {
                // An empty LUCY_DATA counts as unset and falls back to local application data.
                var folder = Environment.GetEnvironmentVariable("LUCY_DATA");
                return string.IsNullOrEmpty(folder) ? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) : folder;
            }
        }

        /// <summary>
        /// The path given to the rolling file sink, which inserts the date before the extension.
        /// </summary>
        public static string GetLogFilePath()
        {
            return Path.Combine(LogFileDirectory, LogFileName);
        }

        /// <summary>
        /// Newest first by last write time. A missing log folder gives an empty array, and a count
        /// of zero or less gives none.
        /// </summary>
        public static string[] GetRecentLogFilePaths(int count)
        {
            if (!Directory.Exists(LogFileDirectory))
                return new string[0];

            return new DirectoryInfo(LogFileDirectory)
                .GetFiles("log-*.txt")
                .OrderByDescending(f => f.LastWriteTimeUtc)
                .Take(count)
                .Select(f => f.FullName)
                .ToArray();
        }
    }
}
