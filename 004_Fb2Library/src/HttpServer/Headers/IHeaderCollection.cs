/*
 * Enumerable set of headers with lookup of a single header by name.
 */
using System.Collections.Generic;

namespace HttpServer.Headers
{
    public interface IHeaderCollection : IEnumerable<IHeader>
    {
        IHeader this[string name] { get; }
    }
}
