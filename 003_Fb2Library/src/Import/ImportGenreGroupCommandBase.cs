namespace Fb2Library.Import {
    /// <summary>
    /// Base of the commands that write a genre group of the catalogue.
    /// </summary>
    public abstract class ImportGenreGroupCommandBase : AbstractImportCommand {
        public int Id { get; set; }
        public string Name { get; set; }
        public string EnName { get; set; }
        public string Code { get; set; }
    }
}
