/*
 * Contract that creates a logger for a given type.
 */
using System;

using HttpServer.Modules;

namespace HttpServer.Logging
{
    public interface ILogFactory
    {
        ILogger CreateLogger(Type type);
    }
}
