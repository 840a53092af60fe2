using BLToolkit.Data;

namespace Fb2Library.Data.Migrations
{
    /// <summary>
    /// One step a migrator runs. A statement that is not SQL text runs through Execute; the
    /// migrator that has a database manager open hands it on.
    /// </summary>
    public abstract class MigrationStatement
    {
        public void Execute()
        {
            Execute(null);
        }

        public abstract void Execute(DbManager db);
    }
}
