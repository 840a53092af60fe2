namespace Fb2Library.Import {
    /// <summary>
    /// Base of the commands that link a book to a genre, named by its code.
    /// </summary>
    public abstract class ImportBookGenreCommandBase : AbstractImportCommand {
        public int BookId { get; set; }
        public string GenreId { get; set; }
    }
}
