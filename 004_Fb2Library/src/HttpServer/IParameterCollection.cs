/*
 * Named parameter set with a count, lookup of a name to a string or an IParameter, Add and an
 * existence check.
 */
using System.Collections.Generic;

namespace HttpServer
{
    public interface IParameterCollection : IEnumerable<IParameter>
    {
        int Count { get; }

        string this[string name] { get; }

        IParameter Get(string name);

        void Add(string name, string value);

        bool Exists(string name);
    }
}
