/*
 * Contract for one HTTP header as a name and its value text.
 */
namespace HttpServer.Headers
{
    public interface IHeader
    {
        string Name { get; }

        string HeaderValue { get; }
    }
}
