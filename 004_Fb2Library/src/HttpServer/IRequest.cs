/*
 * Incoming HTTP request that adds to IMessage the connection header, cookies, uploaded files, form
 * data, query string, parameters, method, HTTP version and URI.
 */
using System;

using HttpServer.Headers;
using HttpServer.Messages;

namespace HttpServer
{
    public interface IRequest : IMessage
    {
        ConnectionHeader Connection { get; }

        RequestCookieCollection Cookies { get; }

        HttpFileCollection Files { get; }

        IParameterCollection Form { get; }

        string HttpVersion { get; set; }

        bool IsAjax { get; }

        /// <summary>
        /// Returns the named header as a given header type. T must be a reference type implementing
        /// IHeader.
        /// </summary>
        T Get<T>(string headerName) where T : class, IHeader;

        string Method { get; set; }

        IParameterCollection Parameters { get; }

        IParameterCollection QueryString { get; }

        Uri Uri { get; set; }
    }
}
