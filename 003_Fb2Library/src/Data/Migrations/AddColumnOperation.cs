/*
 * Holds one column addition as plain data; the SQL generator reads TableName and Column and writes
 * ALTER TABLE ADD with the same column text that CREATE TABLE uses.
 */
namespace Fb2Library.Data.Migrations
{
    /// <summary>
    /// One column added to a table that already exists.
    /// </summary>
    public class AddColumnOperation : MigrationOperation
    {
        private readonly string tableName;
        private readonly ColumnModel column;

        public AddColumnOperation(string tableName, ColumnModel column)
        {
            this.tableName = tableName;
            this.column = column;
        }

        public string TableName
        {
            get { return tableName; }
        }

        public ColumnModel Column
        {
            get { return column; }
        }
    }
}
