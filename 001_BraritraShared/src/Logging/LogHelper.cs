using System;
using System.IO;
using System.Linq;

namespace Braritra.Shared.Logging
{
    public static class LogHelper
    {
        private const string LogFileName = "log-.txt";

        public static string LogFileDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "logs");

        /// <summary>
        /// The path given to the rolling file sink, which inserts the date before the extension.
        /// </summary>
        public static string GetLogFilePath()
        {
            return Path.Combine(LogFileDirectory, LogFileName);
        }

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
