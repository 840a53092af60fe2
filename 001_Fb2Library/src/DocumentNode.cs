using BLToolkit.Data;

/// <summary>
/// One node read from a document; a node that carries a record writes it to the library database.
/// </summary>
internal abstract class DocumentNode
{
    public abstract void ExportTo(DbManager mgr);
}
