namespace Fb2Library.Import {
    /// <summary>
    /// Base of the commands that write a genre of the catalogue; GenreGroupCode names its group by code.
    /// </summary>
    public abstract class ImportGenreCommandBase : AbstractImportCommand {
        public int Id { get; set; }
        public int GroupId { get; set; }
        public string GenreCode { get; set; }
        public string Desc { get; set; }
        public string EnDesc { get; set; }
        public string GenreGroupCode { get; set; }
    }
}
