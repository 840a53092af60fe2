/*
 * Logging contract with one pair of methods per LogLevel value, Trace through Fatal. Each pair
 * takes a message, and one overload also takes an exception.
 */
using System;

namespace HttpServer.Logging
{
    public interface ILogger
    {
        void Debug(string message);

        void Debug(string message, Exception exception);

        void Error(string message);

        void Error(string message, Exception exception);

        void Fatal(string message);

        void Fatal(string message, Exception exception);

        void Info(string message);

        void Info(string message, Exception exception);

        void Trace(string message);

        void Trace(string message, Exception exception);

        void Warning(string message);

        void Warning(string message, Exception exception);
    }
}
