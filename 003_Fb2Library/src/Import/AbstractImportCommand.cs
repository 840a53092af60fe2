using BLToolkit.Data;

namespace Fb2Library.Import {
    /// <summary>
    /// One step of a catalogue import. The batch runner executes each step on its database manager
    /// inside the batch's transaction.
    /// </summary>
    public abstract class AbstractImportCommand {
        public abstract void Execute(DbManager db, BatchImportContext context);
    }
}
