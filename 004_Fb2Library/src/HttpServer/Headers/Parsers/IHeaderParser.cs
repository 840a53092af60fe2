/*
 * Contract that reads a named header's value from a text reader into an IHeader.
 */
using HttpServer.Tools;

namespace HttpServer.Headers.Parsers
{
    public interface IHeaderParser
    {
        IHeader Parse(string name, ITextReader reader);
    }
}
