/*
 * Logging contract with debug, info and warning levels; the exception overloads attach an
 * exception to the templated message.
 */
using System;

namespace Braritra.Shared.Logging
{
    public interface ILogService
    {
        void Debug(string message, params object[] args);

        void Info(string message, params object[] args);

        void Info(Exception exception, string message, params object[] args);

        void Warn(string message, params object[] args);

        void Warn(Exception exception, string message, params object[] args);
    }
}
