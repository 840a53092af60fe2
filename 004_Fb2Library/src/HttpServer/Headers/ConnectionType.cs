/*
 * HTTP connection modes: Close (0) or KeepAlive (1).
 */
namespace HttpServer.Headers
{
    public enum ConnectionType
    {
        Close=0,
        KeepAlive
    }
}
