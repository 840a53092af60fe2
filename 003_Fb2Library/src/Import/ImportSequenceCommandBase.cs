namespace Fb2Library.Import {
    /// <summary>
    /// Base of the commands that write a series of the catalogue.
    /// </summary>
    public abstract class ImportSequenceCommandBase : AbstractImportCommand {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
