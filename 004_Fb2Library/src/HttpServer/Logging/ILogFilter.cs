/*
 * Decides whether a message at a given level may be logged for a given type.
 */
using HttpServer.Modules;

namespace HttpServer.Logging
{
    public interface ILogFilter
    {
        bool CanLog(LogLevel level, System.Type type);
    } 
}
