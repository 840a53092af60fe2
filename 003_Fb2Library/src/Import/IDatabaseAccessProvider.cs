using BLToolkit.Data;
using Fb2Library.Entities;
using Fb2Library.ObjectModel;
using Fb2Library.Services;

namespace Fb2Library.Import {
    /// <summary>
    /// Writes a book's metadata into the library database in the form the database keeps it.
    /// </summary>
    public interface IDatabaseAccessProvider {
        /// <summary>
        /// Writes the fields named by updateFields from the document to the book's records.
        /// </summary>
        IDataAccessResult UpdateFictionBook(DbManager db, BookInfo book, IFictionBook fictionBook, UpdateBookFields updateFields);
    }
}
