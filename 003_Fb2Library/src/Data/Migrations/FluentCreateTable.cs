using System;

namespace Fb2Library.Data.Migrations
{
    /// <summary>
    /// Fills the create operation that Migration.CreateTable has already recorded.
    /// </summary>
    public class FluentCreateTable : Fluent
    {
        private readonly Migration migration;
        private readonly CreateTableOperation operation;

        public FluentCreateTable(Migration migration, CreateTableOperation operation)
        {
            if (migration == null)
                throw new ArgumentNullException("migration");
            if (operation == null)
                throw new ArgumentNullException("operation");

            this.migration = migration;
            this.operation = operation;
        }

        /// <summary>
        /// Key columns go into the table's primary key in the order given; each auto-increment
        /// column records a sequence right after the table.
        /// </summary>
        public FluentAddTableOptions WithColumns(params FluentColumn[] columns)
        {
            foreach (var col in columns)
                AddColumn(col);

            return new FluentAddTableOptions(migration, operation);
        }

        private void AddColumn(FluentColumn column)
        {
            operation.Columns.Add(column.Column);

            if (column.IsPrimaryKey)
            {
                if (operation.PrimaryKey == null)
                    operation.PrimaryKey = new AddPrimaryKeyOperation { TableName = operation.TableName };
                operation.PrimaryKey.Columns.Add(column.Column.Name);
            }

            if (column.IsAutoIncrement)
                migration.AddOperation(new CreateSequenceOperation(operation.TableName, column.Column.Name));
        }
    }
}
