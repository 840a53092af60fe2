namespace Fb2Library.Import {
    /// <summary>
    /// Base of the commands that write an author of the catalogue.
    /// </summary>
    public abstract class ImportAuthorCommandBase : AbstractImportCommand {
        public int AuthorId { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string NickName { get; set; }
        public string FullName { get; set; }
    }
}
