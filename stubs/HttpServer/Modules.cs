// A working replacement for the web-server library's module contract (namespace HttpServer.Modules).
namespace HttpServer.Modules
{
    public interface IModule
    {
        ProcessingResult Process(IHttpContext context);
    }
}
