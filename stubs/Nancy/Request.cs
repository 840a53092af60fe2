// A working replacement for Nancy's Request and Url: what the host hands to the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using Nancy.Helpers;
using Nancy.IO;

namespace Nancy
{
    public class Request
    {
        /// <summary>
        /// Nancy's constructor rejects an empty method and a null url, but this stub checks
        /// neither, so a null url fails only when url.Query is read below.
        /// </summary>
        public Request(string method, Url url, RequestStream body, IDictionary<string, IEnumerable<string>> headers, string ip)
        {
            this.Method = method;
            this.Url = url;
            this.Body = body;
            this.Headers = new Dictionary<string, IEnumerable<string>>(headers ?? new Dictionary<string, IEnumerable<string>>(), StringComparer.OrdinalIgnoreCase);
            this.UserHostAddress = ip;
            this.Query = ParseQuery(url.Query);
        }

        public string Method { get; private set; }

        public Url Url { get; private set; }

        public string Path
        {
            get { return this.Url.Path; }
        }

        public RequestStream Body { get; private set; }

        public IDictionary<string, IEnumerable<string>> Headers { get; private set; }

        public string UserHostAddress { get; private set; }

        public dynamic Query { get; private set; }

        /// <summary>
        /// "?a=1&amp;b=x+y" gives a = "1", b = "x y"; a name given twice keeps its last value.
        /// </summary>
        private static DynamicDictionary ParseQuery(string query)
        {
            var result = new DynamicDictionary();
            if (string.IsNullOrEmpty(query))
            {
                return result;
            }
            foreach (string pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int index = pair.IndexOf('=');
                string name = HttpUtility.UrlDecode(index < 0 ? pair : pair.Substring(0, index));
                result[name] = index < 0 ? string.Empty : HttpUtility.UrlDecode(pair.Substring(index + 1));
            }
            return result;
        }
    }

    public class Url
    {
        public string Scheme { get; set; }

        public string HostName { get; set; }

        public int? Port { get; set; }

        public string BasePath { get; set; }

        public string Path { get; set; }

        public string Query { get; set; }

        public string Fragment { get; set; }

        public override string ToString()
        {
            return this.Scheme + "://" + this.HostName + (this.Port.HasValue ? ":" + this.Port.Value : string.Empty) + this.BasePath + this.Path + this.Query + this.Fragment;
        }
    }
}
