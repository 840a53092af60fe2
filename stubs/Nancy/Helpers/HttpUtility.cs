// A working replacement for Nancy.Helpers.HttpUtility over System.Net.WebUtility.
using System.Net;

namespace Nancy.Helpers
{
    /// <summary>
    /// Nancy's class also has HtmlEncode and ParseQueryString.
    /// </summary>
    public static class HttpUtility
    {
        public static string UrlEncode(string value)
        {
            return WebUtility.UrlEncode(value);
        }

        public static string UrlDecode(string value)
        {
            return WebUtility.UrlDecode(value);
        }
    }
}
