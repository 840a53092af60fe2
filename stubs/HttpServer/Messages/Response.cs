// A working replacement for the web-server library's response message: handlers fill it, the
// listener sends it through System.Net.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using HttpServer.Headers;

namespace HttpServer.Messages
{
    internal class Response : IResponse
    {
        private readonly HeaderCollection headers = new HeaderCollection();

        public Response(string httpVersion)
        {
            this.HttpVersion = httpVersion;
            this.Status = HttpStatusCode.OK;
            this.Body = new MemoryStream();
            this.Encoding = Encoding.UTF8;
            this.Connection = new ConnectionHeader(ConnectionType.KeepAlive);
            this.ContentType = new ContentTypeHeader("text/html");
            this.Cookies = new ResponseCookieCollection();
        }

        public Stream Body { get; private set; }

        public NumericHeader ContentLength
        {
            get { return new NumericHeader("Content-Length", Body.Length); }
        }

        public ContentTypeHeader ContentType { get; set; }

        public Encoding Encoding { get; set; }

        public IHeaderCollection Headers
        {
            get { return headers; }
        }

        public ConnectionHeader Connection { get; private set; }

        public ResponseCookieCollection Cookies { get; private set; }

        public string HttpVersion { get; private set; }

        public string Reason { get; set; }

        public HttpStatusCode Status { get; set; }

        public void Redirect(string uri)
        {
            Status = HttpStatusCode.Redirect;
            Add(new StringHeader("Location", uri));
        }

        public void Add(string name, IHeader value)
        {
            headers.Add(name, value);
        }

        public void Add(IHeader header)
        {
            headers.Add(header.Name, header);
        }

        public IEnumerator<IHeader> GetEnumerator()
        {
            return headers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
