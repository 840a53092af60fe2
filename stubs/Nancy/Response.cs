// A working replacement for Nancy's Response, HttpStatusCode and the response helpers.
using System;
using System.Collections.Generic;
using System.IO;

namespace Nancy
{
    public class Response
    {
        public Response()
        {
            this.StatusCode = HttpStatusCode.OK;
            this.ContentType = "text/html";
            this.Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            this.Contents = s => { };
        }

        public HttpStatusCode StatusCode { get; set; }

        public string ContentType { get; set; }

        public IDictionary<string, string> Headers { get; set; }

        public Action<Stream> Contents { get; set; }

        public static implicit operator Response(HttpStatusCode statusCode)
        {
            return new Response { StatusCode = statusCode };
        }
    }

    /// <summary>
    /// The status codes the modules answer with. It converts to System.Net.HttpStatusCode, which the
    /// host assigns it to.
    /// </summary>
    public struct HttpStatusCode : IEquatable<HttpStatusCode>
    {
        /// <summary>
        /// Nancy's HttpStatusCode is an enum of the standard codes, but this stub is a struct with
        /// only these six values. Its private constructor allows no other code except default,
        /// whose code is 0.
        /// </summary>
        public static readonly HttpStatusCode OK = new HttpStatusCode(200);
        public static readonly HttpStatusCode SeeOther = new HttpStatusCode(303);
        public static readonly HttpStatusCode BadRequest = new HttpStatusCode(400);
        public static readonly HttpStatusCode Unauthorized = new HttpStatusCode(401);
        public static readonly HttpStatusCode NotFound = new HttpStatusCode(404);
        public static readonly HttpStatusCode InternalServerError = new HttpStatusCode(500);

        private readonly int code;

        private HttpStatusCode(int code)
        {
            this.code = code;
        }

        public bool Equals(HttpStatusCode other)
        {
            return code == other.code;
        }

        public override bool Equals(object obj)
        {
            return obj is HttpStatusCode && Equals((HttpStatusCode)obj);
        }

        public override int GetHashCode()
        {
            return code;
        }

        public override string ToString()
        {
            return ((System.Net.HttpStatusCode)code).ToString();
        }

        public static bool operator ==(HttpStatusCode x, HttpStatusCode y)
        {
            return x.code == y.code;
        }

        public static bool operator !=(HttpStatusCode x, HttpStatusCode y)
        {
            return x.code != y.code;
        }

        public static implicit operator System.Net.HttpStatusCode(HttpStatusCode statusCode)
        {
            return (System.Net.HttpStatusCode)statusCode.code;
        }
    }

    public interface IResponseFormatter
    {
        NancyContext Context { get; }
    }

    public static class FormatterExtensions
    {
        /// <summary>
        /// 303 See Other to the given location.
        /// </summary>
        public static Response AsRedirect(this IResponseFormatter formatter, string location)
        {
            // Nancy's AsRedirect resolves a leading "~" in location, but this stub puts location
            // into the header unchanged.
            return new Response { StatusCode = HttpStatusCode.SeeOther }.WithHeader("Location", location);
        }
    }

    public static class ResponseExtensions
    {
        public static Response WithHeader(this Response response, string header, string value)
        {
            response.Headers[header] = value;
            return response;
        }

        public static Response WithContentType(this Response response, string contentType)
        {
            response.ContentType = contentType;
            return response;
        }
    }
}
