namespace Fb2Library.Import {
    /// <summary>
    /// The context of an import that shares nothing between its commands.
    /// </summary>
    public class DefaultImportContext : BatchImportContext {
    }
}
