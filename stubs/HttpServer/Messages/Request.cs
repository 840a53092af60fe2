// A working replacement for the web-server library's request message, read off a
// System.Net.HttpListenerRequest.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using HttpServer.Headers;

namespace HttpServer.Messages
{
    internal class Request : IRequest
    {
        private readonly HeaderCollection headers = new HeaderCollection();

        public Request(HttpListenerRequest request)
        {
            foreach (string name in request.Headers.AllKeys)
            {
                // Every header is kept as a StringHeader, so Get<T> with any other header type
                // gives null. The library parses known headers into their own header types.
                Add(name, new StringHeader(name, request.Headers[name]));
            }
            this.Method = request.HttpMethod;
            this.Uri = request.Url;
            this.HttpVersion = "HTTP/" + request.ProtocolVersion;
            this.Body = request.InputStream;
            this.Encoding = request.ContentEncoding;
            this.ContentLength = new NumericHeader("Content-Length", Math.Max(request.ContentLength64, 0));
            this.ContentType = new ContentTypeHeader(request.ContentType);
            this.Connection = new ConnectionHeader(request.KeepAlive ? ConnectionType.KeepAlive : ConnectionType.Close);
            this.Cookies = new RequestCookieCollection();
            foreach (Cookie cookie in request.Cookies)
            {
                this.Cookies.Add(cookie);
            }
            this.Files = new HttpFileCollection();
            this.QueryString = new ArrayParameterCollection();
            foreach (string name in request.QueryString.AllKeys.Where(k => k != null))
            {
                foreach (string value in request.QueryString.GetValues(name))
                {
                    this.QueryString.Add(name, value);
                }
            }
            // The body is left to the handlers, so no form is read here.
            this.Form = new ArrayParameterCollection();
            this.Parameters = new ArrayParameterCollection(this.QueryString.Concat(this.Form));
        }

        public Stream Body { get; private set; }

        public NumericHeader ContentLength { get; private set; }

        public ContentTypeHeader ContentType { get; private set; }

        public Encoding Encoding { get; set; }

        public IHeaderCollection Headers
        {
            get { return headers; }
        }

        public ConnectionHeader Connection { get; private set; }

        public RequestCookieCollection Cookies { get; private set; }

        public HttpFileCollection Files { get; private set; }

        public IParameterCollection Form { get; private set; }

        public string HttpVersion { get; set; }

        public bool IsAjax
        {
            get
            {
                IHeader header = headers["X-Requested-With"];
                return header != null && header.HeaderValue == "XMLHttpRequest";
            }
        }

        public string Method { get; set; }

        public IParameterCollection Parameters { get; private set; }

        public IParameterCollection QueryString { get; private set; }

        public Uri Uri { get; set; }

        public T Get<T>(string headerName) where T : class, IHeader
        {
            return headers[headerName] as T;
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
