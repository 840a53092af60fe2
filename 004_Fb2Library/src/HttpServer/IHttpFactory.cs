/*
 * Contract that creates a T from constructor arguments. T must be a reference type.
 */
using HttpServer.Messages;

namespace HttpServer
{
    public interface IHttpFactory
    {
        T Get<T>(params object[] constructorArguments) where T : class;
    }
}
