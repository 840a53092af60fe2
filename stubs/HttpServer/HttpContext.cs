// A working replacement for the web-server library's client context, over System.Net.HttpListenerContext.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using HttpServer.Headers;
using HttpServer.Logging;
using HttpServer.Messages;

namespace HttpServer
{
    /// <summary>
    /// Wraps one HttpListenerContext: the request is read from it at construction, and the
    /// in-memory response waits for Send, which copies status, headers, cookies and body out and
    /// closes the listener response.
    /// </summary>
    internal class HttpContext : IHttpContext
    {
        private readonly HttpListenerContext context;
        private readonly Request request;
        private readonly Response response;

        public HttpContext(HttpListenerContext context, ILogger logger)
        {
            this.context = context;
            this.Logger = logger;
            this.request = new Request(context.Request);
            this.response = new Response(request.HttpVersion);
        }

        public bool IsSecure
        {
            get { return context.Request.IsSecureConnection; }
        }

        public ILogger Logger { get; private set; }

        public IPEndPoint RemoteEndPoint
        {
            get { return context.Request.RemoteEndPoint; }
        }

        public Stream Stream
        {
            get { return context.Response.OutputStream; }
        }

        public IRequest Request
        {
            get { return request; }
        }

        public IResponse Response
        {
            get { return response; }
        }

        public void Disconnect()
        {
            context.Response.Abort();
        }

        /// <summary>
        /// Status, headers, cookies and the buffered body go out through System.Net.
        /// </summary>
        public void Send()
        {
            HttpListenerResponse output = context.Response;
            output.StatusCode = (int)response.Status;
            if (response.Reason != null)
            {
                output.StatusDescription = response.Reason;
            }
            output.KeepAlive = response.Connection.Type == ConnectionType.KeepAlive;
            // These three go through the ContentType, ContentLength64 and KeepAlive properties
            // here instead of AddHeader.
            foreach (IHeader header in response.Headers.Where(h => h.Name != "Content-Type" && h.Name != "Content-Length" && h.Name != "Connection"))
            {
                try
                {
                    output.AddHeader(header.Name, header.HeaderValue);
                }
                catch (ArgumentException)
                {
                    // System.Net takes only ASCII in a header value (a book's file name may not be):
                    // the rest goes out percent-encoded in UTF-8.
                    output.AddHeader(header.Name, Regex.Replace(header.HeaderValue, @"[^\x20-\x7E]+", m => Uri.EscapeDataString(m.Value)));
                }
            }
            if (response.ContentType != null && !string.IsNullOrEmpty(response.ContentType.HeaderValue))
            {
                output.ContentType = response.ContentType.HeaderValue;
            }
            foreach (Cookie cookie in response.Cookies)
            {
                output.AppendCookie(cookie);
            }
            output.ContentLength64 = response.Body.Length;
            response.Body.Position = 0;
            response.Body.CopyTo(output.OutputStream);
            output.Close();
        }
    }
}
