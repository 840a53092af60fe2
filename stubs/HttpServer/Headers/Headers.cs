// A working replacement for the web-server library's header classes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace HttpServer.Headers
{
    /// <summary>
    /// Each header gives its name and the text sent on the wire: NumericHeader writes
    /// invariant-culture digits, and ConnectionHeader writes Close for Close and Keep-Alive for
    /// every other type.
    /// </summary>
    public class StringHeader : IHeader
    {
        public StringHeader(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; set; }

        public string HeaderValue
        {
            get { return Value; }
        }
    }

    public class NumericHeader : IHeader
    {
        public NumericHeader(string name, long value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; private set; }

        public long Value { get; set; }

        public string HeaderValue
        {
            get { return Value.ToString(CultureInfo.InvariantCulture); }
        }
    }

    public class ContentTypeHeader : IHeader
    {
        public ContentTypeHeader(string contentType)
        {
            this.Value = contentType;
        }

        public string Name
        {
            get { return "Content-Type"; }
        }

        public string Value { get; set; }

        public string HeaderValue
        {
            get { return Value; }
        }
    }

    public class ConnectionHeader : IHeader
    {
        public ConnectionHeader(ConnectionType type)
        {
            this.Type = type;
        }

        public string Name
        {
            get { return "Connection"; }
        }

        public ConnectionType Type { get; set; }

        public string HeaderValue
        {
            get { return Type == ConnectionType.Close ? "Close" : "Keep-Alive"; }
        }
    }

    /// <summary>
    /// Headers by name, case ignored; adding a name again replaces its header.
    /// </summary>
    public class HeaderCollection : IHeaderCollection
    {
        private readonly List<IHeader> headers = new List<IHeader>();

        public IHeader this[string name]
        {
            get { return headers.Find(h => string.Compare(h.Name, name, StringComparison.OrdinalIgnoreCase) == 0); }
        }

        public void Add(string name, IHeader value)
        {
            headers.RemoveAll(h => string.Compare(h.Name, name, StringComparison.OrdinalIgnoreCase) == 0);
            headers.Add(value);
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
