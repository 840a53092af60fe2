/*
 * A named parameter holding one or more string values, which can be enumerated.
 */
using System.Collections.Generic;

namespace HttpServer
{
    public interface IParameter : IEnumerable<string>
    {
        string Value { get; }

        string Name { get; }

        List<string> Values { get; }
    }
}
