namespace Fb2Library.Import {
    /// <summary>
    /// What the commands of one import batch share.
    /// </summary>
    public abstract class BatchImportContext {
    }
}
