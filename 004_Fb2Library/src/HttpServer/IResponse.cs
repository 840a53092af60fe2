/*
 * Outgoing HTTP response that adds to IMessage the connection header, cookies, HTTP version,
 * status code and reason phrase.
 */
using System.Net;

using HttpServer.Headers;
using HttpServer.Messages;

namespace HttpServer
{
    public interface IResponse : IMessage
    {
        #region Properties
        ConnectionHeader Connection { get; }

        ResponseCookieCollection Cookies { get; }

        string HttpVersion { get; }

        string Reason { get; set; }

        HttpStatusCode Status { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Re-declares IMessage's ContentType with a setter, so a response's content type can be
        /// replaced.
        /// </summary>
        ContentTypeHeader ContentType { get; set; }

        void Redirect(string uri);
        #endregion
    }
}
