/*
 * Builds a standalone CREATE INDEX. The constructor makes the operation with its name and
 * uniqueness, On sets the table, and either WithColumns overload appends the columns and adds the
 * operation to the migration.
 */
using System;
using System.ComponentModel;

namespace Fb2Library.Data.Migrations
{
    /// <summary>
    /// The index is recorded only when its columns are given, so On must come first.
    /// </summary>
    public class FluentCreateIndex : Fluent
    {
        private readonly Migration migration;
        private readonly CreateIndexOperation operation;

        public FluentCreateIndex(Migration migration, [Localizable(false)] string indexName)
            : this(migration, indexName, false)
        {
        }

        public FluentCreateIndex(Migration migration, [Localizable(false)] string indexName, bool isUnique)
        {
            if (migration == null)
                throw new ArgumentNullException("migration");

            this.migration = migration;
            // Until WithColumns runs, the operation is held only by this builder, and the
            // migration knows nothing of it.
            operation = new CreateIndexOperation { Name = indexName, IsUnique = isUnique };
        }

        public FluentCreateIndex On([Localizable(false)] string tableName)
        {
            operation.TableName = tableName;
            return this;
        }

        /// <summary>
        /// Returns void, which ends the chain. A second call on the same builder appends more
        /// columns and adds the same operation object again.
        /// </summary>
        public void WithColumns([Localizable(false)] string columnName, params string[] columns)
        {
            // Plain names take the default sort order of ColumnWithSortOrder.
            operation.Columns.Add(new ColumnWithSortOrder(columnName));
            foreach (var col in columns)
                operation.Columns.Add(new ColumnWithSortOrder(col));
            migration.AddOperation(operation);
        }

        /// <summary>
        /// Lets FluentIndexedColumn values carry their collation and direction into the index.
        /// </summary>
        public void WithColumns(ColumnWithSortOrder column, params ColumnWithSortOrder[] columns)
        {
            operation.Columns.Add(column);
            operation.Columns.AddRange(columns);
            migration.AddOperation(operation);
        }
    }
}
