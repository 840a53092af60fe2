// A working replacement for the web-server library's cookie and file collections.
using System.Collections.ObjectModel;
using System.Net;

namespace HttpServer.Messages
{
    public class RequestCookieCollection : Collection<Cookie>
    {
    }

    public class ResponseCookieCollection : Collection<Cookie>
    {
    }

    /// <summary>
    /// Uploaded files; System.Net doesn't parse multipart bodies, so it stays empty.
    /// </summary>
    public class HttpFileCollection : Collection<HttpFile>
    {
    }

    public class HttpFile
    {
        public string Name { get; set; }

        public string OriginalFileName { get; set; }

        public string ContentType { get; set; }

        public string TempFileName { get; set; }
    }
}
