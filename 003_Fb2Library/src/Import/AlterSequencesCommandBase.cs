namespace Fb2Library.Import {
    /// <summary>
    /// Base of the commands that move the identifier generators past the catalogue's last author, book and series.
    /// </summary>
    public abstract class AlterSequencesCommandBase : AbstractImportCommand {
        public int AuthorId { get; set; }
        public int BookId { get; set; }
        public int SequenceId { get; set; }
    }
}
