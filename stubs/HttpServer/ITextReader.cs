// A working replacement for the web-server library's text reader contract, which header parsers read
// from; System.Net parses the headers here, so nothing implements it.
namespace HttpServer.Tools
{
    public interface ITextReader
    {
        string ReadToEnd();
    }
}
