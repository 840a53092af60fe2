/*
 * Listener bound to an address and port with a settable content length limit and logger. It is
 * started with a backlog count and stopped with Stop. It reports accepted sockets, received
 * requests and error page requests through events.
 */
using System;
using System.Net;

using HttpServer.Logging;
using HttpServer.Messages;

namespace HttpServer
{
    public interface IHttpListener
    {
        IPAddress Address { get; }

        bool IsSecure { get; }

        bool IsStarted { get; }

        ILogger Logger { get; set; }

        int Port { get; }

        int ContentLengthLimit { get; set; }

        void Start(int backLog);

        void Stop();

        event EventHandler<RequestEventArgs> RequestReceived;

        event EventHandler<SocketFilterEventArgs> SocketAccepted;

        event EventHandler<ErrorPageEventArgs> ErrorPageRequested;
    }
}
