namespace Fb2Library.Import {
    /// <summary>
    /// Base of the commands that read the tables mapping catalogue keys to database keys.
    /// </summary>
    public abstract class ReadMappindTablesCommandBase : AbstractImportCommand {
    }
}
