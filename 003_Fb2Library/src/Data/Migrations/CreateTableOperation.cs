using System.Collections.Generic;

namespace Fb2Library.Data.Migrations
{
    /// <summary>
    /// Columns keep the order in which they were given. PrimaryKey stays null until a key column
    /// is declared.
    /// </summary>
    public class CreateTableOperation : MigrationOperation
    {
        private readonly string tableName;
        private readonly List<ColumnModel> columns = new List<ColumnModel>();

        public CreateTableOperation(string tableName)
        {
            this.tableName = tableName;
        }

        public string TableName
        {
            get { return tableName; }
        }

        public List<ColumnModel> Columns
        {
            get { return columns; }
        }

        public AddPrimaryKeyOperation PrimaryKey { get; set; }
    }
}
