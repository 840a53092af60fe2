// A working replacement for the web-server library's HttpListener (compiled into Fb2Library.Httpd,
// beside the library's interfaces it carries): the work is done by System.Net.HttpListener.
using System;
using System.Net;
using HttpServer.Logging;
using HttpServer.Messages;

namespace HttpServer
{
    public class HttpListener : IHttpListener
    {
        private System.Net.HttpListener listener;

        private HttpListener(IPAddress address, int port)
        {
            this.Address = address;
            this.Port = port;
            this.ContentLengthLimit = 2000000;
        }

        public static HttpListener Create(IPAddress address, int port)
        {
            return new HttpListener(address, port);
        }

        public IPAddress Address { get; private set; }

        public bool IsSecure
        {
            get { return false; }
        }

        public bool IsStarted
        {
            get { return listener != null && listener.IsListening; }
        }

        public ILogger Logger { get; set; }

        public int Port { get; private set; }

        public int ContentLengthLimit { get; set; }

        /// <summary>
        /// Listens on http://address:port/ (every address for 0.0.0.0); System.Net keeps its own
        /// backlog.
        /// </summary>
        public void Start(int backLog)
        {
            string host = IPAddress.Any.Equals(Address) ? "+" : Address.ToString();
            var started = new System.Net.HttpListener();
            // Through System.Net on Windows, a prefix whose host is not localhost, the "+"
            // wildcard included, needs a URL reservation for the account or an elevated process,
            // or Start throws HttpListenerException; the library's own socket listener needs no
            // such reservation.
            started.Prefixes.Add(string.Format("http://{0}:{1}/", host, Port));
            started.Start();
            listener = started;
            started.BeginGetContext(OnAccept, started);
        }

        public void Stop()
        {
            if (listener != null)
            {
                listener.Stop();
                listener.Close();
            }
        }

        public event EventHandler<RequestEventArgs> RequestReceived = delegate { };

        /// <summary>
        /// System.Net.HttpListener hands out no sockets, so this is never raised.
        /// </summary>
        public event EventHandler<SocketFilterEventArgs> SocketAccepted = delegate { };

        public event EventHandler<ErrorPageEventArgs> ErrorPageRequested = delegate { };

        private void OnAccept(IAsyncResult ar)
        {
            var accepting = (System.Net.HttpListener)ar.AsyncState;
            HttpListenerContext listenerContext;
            try
            {
                listenerContext = accepting.EndGetContext(ar);
                accepting.BeginGetContext(OnAccept, accepting);
            }
            catch (Exception)
            {
                // stopped
                return;
            }
            Process(new HttpContext(listenerContext, Logger));
        }

        /// <summary>
        /// Raises RequestReceived and sends what the handlers put in the response; a body over
        /// ContentLengthLimit answers 413, an exception 500 unless an ErrorPageRequested handler
        /// takes it.
        /// </summary>
        private void Process(HttpContext context)
        {
            try
            {
                if (context.Request.ContentLength.Value > ContentLengthLimit)
                {
                    context.Response.Status = HttpStatusCode.RequestEntityTooLarge;
                }
                else
                {
                    RequestReceived(this, new RequestEventArgs(context, context.Request, context.Response));
                }
            }
            catch (Exception ex)
            {
                if (Logger != null)
                {
                    Logger.Error("Request failed", ex);
                }
                var args = new ErrorPageEventArgs(context) { Exception = ex };
                ErrorPageRequested(this, args);
                if (!args.IsHandled)
                {
                    context.Response.Status = HttpStatusCode.InternalServerError;
                    context.Response.Body.SetLength(0);
                }
            }
            try
            {
                context.Send();
            }
            catch (Exception ex)
            {
                if (Logger != null)
                {
                    Logger.Debug("Response not sent", ex);
                }
                context.Disconnect();
            }
        }
    }

    public class RequestEventArgs : EventArgs
    {
        public RequestEventArgs(IHttpContext context, IRequest request, IResponse response)
        {
            this.Context = context;
            this.Request = request;
            this.Response = response;
        }

        public IHttpContext Context { get; private set; }

        public IRequest Request { get; private set; }

        public IResponse Response { get; private set; }

        public bool IsHandled { get; set; }
    }

    public class SocketFilterEventArgs : EventArgs
    {
        public SocketFilterEventArgs(System.Net.Sockets.Socket socket)
        {
            this.Socket = socket;
            this.IsSocketOk = true;
        }

        public System.Net.Sockets.Socket Socket { get; private set; }

        public bool IsSocketOk { get; set; }
    }

    public class ErrorPageEventArgs : EventArgs
    {
        public ErrorPageEventArgs(IHttpContext context)
        {
            this.Context = context;
        }

        public IHttpContext Context { get; private set; }

        public Exception Exception { get; set; }

        public bool IsHandled { get; set; }
    }
}
