/*
 * Parameterless delegate that returns a T, where T must be a reference type.
 */
namespace HttpServer.Tools
{
    public delegate T CreateHandler<T>() where T : class;
}
