using System.Globalization;

namespace Fb2Library.Data.Migrations
{
    /// <summary>
    /// The value source of an auto-increment column. Generators that have an identity keyword
    /// write it inline with the key column instead.
    /// </summary>
    public class CreateSequenceOperation : MigrationOperation
    {
        private readonly string tableName;
        private readonly string columnName;

        public CreateSequenceOperation(string tableName, string columnName)
        {
            this.tableName = tableName;
            this.columnName = columnName;
        }

        public string TableName
        {
            get { return tableName; }
        }

        public string ColumnName
        {
            get { return columnName; }
        }

        public string Name
        {
            get { return string.Format(CultureInfo.InvariantCulture, "SEQ_{0}_{1}", tableName, columnName); }
        }
    }
}
