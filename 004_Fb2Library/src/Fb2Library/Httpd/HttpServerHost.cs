/*
 * Hosts a Nancy engine on a lightweight HTTP listener. The constructor checks its arguments,
 * initialises the bootstrapper and keeps its engine. Start creates the listener and subscribes
 * OnRequest, which turns each incoming request into a Nancy Request, runs it through the engine,
 * and copies headers, status and body back into the listener's response. Stop unsubscribes the
 * handler, and StreamView wraps the response body stream handed to Nancy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;

using HttpServer;
using HttpServer.Headers;

using Nancy;
using Nancy.Bootstrapper;
using Nancy.Helpers;
using Nancy.IO;

using HttpListener = HttpServer.HttpListener;

namespace Fb2Library.Httpd
{
    internal class HttpServerHost
    {
        private readonly IPAddress address;
        private readonly int port;
        /// <summary>
        /// Obtained once from the bootstrapper and reused for every request.
        /// </summary>
        private readonly INancyEngine engine;

        /// <summary>
        /// Null until Start; Stop keeps the instance, so IsStarted then depends on the listener's
        /// own IsStarted.
        /// </summary>
        private HttpListener listener;

        public HttpServerHost(IPAddress address, int port)
            : this(new DefaultNancyBootstrapper(), address, port)
        {
        }

        public HttpServerHost(INancyBootstrapper bootstrapper, IPAddress address, int port)
        {
            if (bootstrapper == null)
            {
                throw new ArgumentNullException("bootstrapper");
            }

            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            // Valid ports are 1 to IPEndPoint.MaxPort (65535); 0 and negatives are rejected.
            if (port <= 0 || port > IPEndPoint.MaxPort)
            {
                throw new ArgumentOutOfRangeException("port");
            }

            this.address = address;
            this.port = port;

            // Initialise runs before GetEngine, because the engine comes from the initialised
            // bootstrapper.
            bootstrapper.Initialise();
            engine = bootstrapper.GetEngine();
        }

        public void Start()
        {
            // Each call creates a new listener on the stored address and port and replaces the
            // previous reference.
            listener = HttpListener.Create(address, port);

            listener.RequestReceived += this.OnRequest;

            listener.Start(5);
        }

        public void Stop()
        {
            if (listener != null)
            {
                listener.Stop();
                listener.RequestReceived -= this.OnRequest;
            }
        }

        public bool IsStarted
        {
            get { return listener != null && listener.IsStarted; }
        }

        /// <summary>
        /// Returns the Content-Length value or 0 when the headers, the key or its value are missing
        /// or unparsable; e.g. "42" gives 42, and NumberStyles.Any also accepts " 1,024 " as 1024.
        /// </summary>
        private static long GetExpectedRequestLength(IDictionary<string, IEnumerable<string>> incomingHeaders)
        {
            if (incomingHeaders == null)
            {
                return 0;
            }

            if (!incomingHeaders.ContainsKey("Content-Length"))
            {
                return 0;
            }

            // SingleOrDefault throws if more than one value is present; OnRequest puts exactly one
            // value per header name.
            string header = incomingHeaders["Content-Length"].SingleOrDefault();

            if (header == null)
            {
                return 0;
            }

            long contentLength;

            return long.TryParse(header, NumberStyles.Any, CultureInfo.InvariantCulture, out contentLength) ? contentLength : 0;
        }

        private void OnRequest(object sender, RequestEventArgs e)
        {
            var uri = e.Request.Uri;

            // Port stays null for the scheme's default port, e.g. http on 80, and the path is
            // URL-decoded, so "/a%20b" becomes "/a b".
            var url = new Url
            {
                Scheme = uri.Scheme,
                HostName = uri.Host,
                Port = uri.IsDefaultPort ? default(int?) : uri.Port,
                BasePath = string.Empty,
                Path = HttpUtility.UrlDecode(uri.LocalPath),
                Query = uri.Query,
                Fragment = uri.Fragment,
            };

            // Accept headers are left out of the request passed to Nancy; ToDictionary throws
            // ArgumentException if two headers share a name.
            var headers = e.Request.Headers
                .Where<IHeader>(x => x.Name != "Accept")
                .ToDictionary<IHeader, string, IEnumerable<string>>(x => x.Name, header => new[] { header.HeaderValue }.AsEnumerable());

            var expectedRequestLength = GetExpectedRequestLength(headers);
            
            var requestStream = RequestStream.FromStream(e.Request.Body, expectedRequestLength, true);

            var request = new Request(e.Request.Method, url, requestStream, headers, null);
            
            // Disposing the context returned by HandleRequest ends the request once the body has
            // been written.
            using(var response = this.engine.HandleRequest(request))
            {
                foreach (var header in response.Response.Headers)
                {
                    e.Response.Add(new StringHeader(header.Key, header.Value));
                }

                // Every response closes the connection after it is sent.
                e.Response.Connection.Type = ConnectionType.Close;
                e.Response.ContentType = new ContentTypeHeader(response.Response.ContentType);
                e.Response.Status = response.Response.StatusCode;

                // Nancy writes the response body through the wrapper straight into the listener's
                // response body stream.
                response.Response.Contents(new StreamView(e.Response.Body));                
            }
        }

        /// <summary>
        /// Auxillary wrapper for HttpServer response, allowing to view stream's members publicly
        /// </summary>
        internal class StreamView : System.IO.Stream
        {
            /// <summary>
            /// The wrapped response stream; it must not be null.
            /// </summary>
            private readonly System.IO.Stream innerStream;

            public StreamView(System.IO.Stream stream)
            {
                if (stream == null)
                    throw new ArgumentNullException("stream");
                this.innerStream = stream;
            }           

            /// <summary>
            /// Each override here forwards straight to the wrapped stream, so reads, writes,
            /// seeking and length behave as the inner stream does.
            /// </summary>
            public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
            {
                return innerStream.BeginRead(buffer, offset, count, callback, state);
            }

            public override int EndRead(IAsyncResult asyncResult)
            {
                return innerStream.EndRead(asyncResult);
            }

            public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
            {
                return innerStream.BeginWrite(buffer, offset, count, callback, state);
            }

            public override void EndWrite(IAsyncResult asyncResult)
            {
                innerStream.EndWrite(asyncResult);
            }

            public override int ReadByte()
            {
                return innerStream.ReadByte();
            }

            public override void WriteByte(byte value)
            {
                innerStream.WriteByte(value);
            }

            public override void Flush()
            {
                innerStream.Flush();
            }

            public override long Seek(long offset, System.IO.SeekOrigin origin)
            {
                return innerStream.Seek(offset, origin);
            }

            public override void SetLength(long value)
            {
                innerStream.SetLength(value);
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                return innerStream.Read(buffer, offset, count);
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                innerStream.Write(buffer, offset, count);
            }

            public override bool CanRead
            {
                get { return innerStream.CanRead; }
            }

            public override bool CanSeek
            {
                get { return innerStream.CanSeek; }
            }

            public override bool CanWrite
            {
                get { return innerStream.CanWrite; }
            }

            public override long Length
            {
                get { return innerStream.Length; }
            }

            public override long Position
            {
                get { return innerStream.Position; }
                set { innerStream.Position = value; }
            }
        }
    }
}
