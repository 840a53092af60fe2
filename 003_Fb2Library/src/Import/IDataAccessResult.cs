using Fb2Library.Entities;
using Fb2Library.Services;

namespace Fb2Library.Import {
    /// <summary>
    /// What an update wrote: the book's record, its file name and the fields written.
    /// </summary>
    public interface IDataAccessResult {
        string FileName { get; }
        UpdateBookFields BookProperties { get; }
        BookInfo BookInfo { get; }
    }
}
