/*
 * Severity levels numbered from Trace (0) to Fatal (5), so a higher number means a more severe
 * level.
 */
namespace HttpServer.Logging
{
    public enum LogLevel
    {
        Trace = 0,

        Debug = 1,

        Info = 2,

        Warning = 3,

        Error = 4,

        Fatal = 5
    }
}
