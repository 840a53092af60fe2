/*
 * One client connection: whether it is secure, its logger, the remote endpoint, the raw stream,
 * and the current request and response, with Disconnect to end it.
 */
using System.IO;
using System.Net;

using HttpServer.Logging;
using HttpServer.Messages;

namespace HttpServer
{
    public interface IHttpContext
    {
        bool IsSecure { get; }

        ILogger Logger { get; }

        IPEndPoint RemoteEndPoint { get; }

        Stream Stream { get; }

        IRequest Request { get; }

        IResponse Response { get; }

        void Disconnect();
    }
}
