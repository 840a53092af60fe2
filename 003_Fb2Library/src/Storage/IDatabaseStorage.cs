using Fb2Library.Services;

namespace Fb2Library.Storage
{
    /// <summary>
    /// The storage that keeps book files inside the library database itself.
    /// </summary>
    public interface IDatabaseStorage : IStorageService
    {
    }
}
