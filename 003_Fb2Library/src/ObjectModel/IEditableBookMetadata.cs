namespace Fb2Library.ObjectModel
{
    /// <summary>
    /// A book's metadata opened for editing; SaveChanges writes the edits back to the book.
    /// </summary>
    public interface IEditableBookMetadata : IFictionBook
    {
        void SaveChanges();
    }
}
