/*
 * Wraps one SQL text as a migration step that runs it on the given DbManager as a single non-query
 * command, and shows the same text from ToString.
 */
using BLToolkit.Data;

namespace Fb2Library.Data.Migrations
{
    /// <summary>
    /// One SQL text, run as a single command.
    /// </summary>
    public class MigrationSqlStatement : MigrationStatement
    {
        private readonly string sql;

        public MigrationSqlStatement(string sql)
        {
            this.sql = sql;
        }

        public string Sql
        {
            get { return sql; }
        }

        public override void Execute(DbManager db)
        {
            // No rows are read back, and the affected-row count is dropped.
            db.SetCommand(sql).ExecuteNonQuery();
        }

        public override string ToString()
        {
            return sql;
        }
    }
}
