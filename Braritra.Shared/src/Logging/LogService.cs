/*
 * Implements ILogService by passing each call straight to the static Serilog Log class, with Info
 * mapped to Information and Warn to Warning. It holds no state of its own.
 */
using System;
using Serilog;

namespace Braritra.Shared.Logging
{
    /// <summary>
    /// Writes to the Serilog logger that the platform setup configures.
    /// </summary>
    public class LogService : ILogService
    {
        public void Debug(string message, params object[] args)
        {
            // The message is a Serilog template whose holes args fill in order; "Saved {Id}" with
            // 5 logs "Saved 5".
            Log.Debug(message, args);
        }

        public void Info(string message, params object[] args)
        {
            Log.Information(message, args);
        }

        public void Info(Exception exception, string message, params object[] args)
        {
            Log.Information(exception, message, args);
        }

        public void Warn(string message, params object[] args)
        {
            Log.Warning(message, args);
        }

        public void Warn(Exception exception, string message, params object[] args)
        {
            Log.Warning(exception, message, args);
        }
    }
}
