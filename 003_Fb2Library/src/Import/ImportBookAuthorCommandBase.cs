namespace Fb2Library.Import {
    /// <summary>
    /// Base of the commands that link a book to an author.
    /// </summary>
    public abstract class ImportBookAuthorCommandBase : AbstractImportCommand {
        public int BookId { get; set; }
        public int AuthorId { get; set; }
    }
}
