// Stand-in for MvvmCross (not served by NuGet here): where the library reports errors it swallows (stderr).
using System;

namespace MvvmCross.Logging
{
    internal static class MvxLog
    {
        public static void Warn(Exception exception, string message)
        {
            Console.Error.WriteLine($"[mvx] {message}: {exception}");
        }
    }
}
