namespace Fb2Library.Import {
    /// <summary>
    /// Base of the commands that put a book into a series under its number.
    /// </summary>
    public abstract class ImportBookSequenceCommandBase : AbstractImportCommand {
        public int BookId { get; set; }
        public int SequenceId { get; set; }
        public int SequenceNumber { get; set; }
    }
}
