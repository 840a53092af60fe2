namespace Fb2Library.Import {
    /// <summary>
    /// Base of the commands that recount the books per author, genre and series after an import.
    /// </summary>
    public abstract class UpdateStatisticsCommandBase : AbstractImportCommand {
    }
}
