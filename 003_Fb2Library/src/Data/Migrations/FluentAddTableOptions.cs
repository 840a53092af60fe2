/*
 * Continues the fluent chain once a table's columns are given. A primary key is attached to the
 * CreateTableOperation itself, so it is written inside CREATE TABLE, while each foreign key and
 * index becomes a separate operation added to the migration. The Index and Unique overloads all go
 * through AddIndex and differ only in the unique flag and in whether plain names are wrapped as
 * ColumnWithSortOrder. Every step returns a builder over the same migration and table, so calls
 * chain. The WithName subclasses keep the operation just made, so its name can still change after
 * it was added.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Fb2Library.Data.Migrations
{
    /// <summary>
    /// Constraints and indexes of a table being created. Foreign keys and indexes are recorded
    /// after the table, so they are generated after it.
    /// </summary>
    public class FluentAddTableOptions : Fluent
    {
        /// <summary>
        /// Receives the foreign key and index operations, which are added as soon as they are
        /// declared.
        /// </summary>
        private readonly Migration migration;
        /// <summary>
        /// The table whose PrimaryKey this builder replaces and whose name every new operation
        /// copies.
        /// </summary>
        private readonly CreateTableOperation table;

        public FluentAddTableOptions(Migration migration, CreateTableOperation table)
        {
            this.migration = migration;
            this.table = table;
        }

        /// <summary>
        /// Replaces any key the columns declared.
        /// </summary>
        public FluentAddTablePrimaryKey PrimaryKey([Localizable(false)] string columnName, params string[] columns)
        {
            // TableName is set so that a key left unnamed is called PK_ followed by the table
            // name.
            var operation = new AddPrimaryKeyOperation { TableName = table.TableName };
            operation.Columns.Add(columnName);
            operation.Columns.AddRange(columns);
            // For example, a column Id marked as key followed by PrimaryKey("BookId", "Lang")
            // leaves a key on BookId and Lang only.
            table.PrimaryKey = operation;
            return new FluentAddTablePrimaryKey(migration, table, operation);
        }

        /// <summary>
        /// SubsetTableName is this table, which the generated ALTER TABLE targets; the returned
        /// builder gets both the operation and this builder.
        /// </summary>
        public FluentAddForeignKey ForeignKey([Localizable(false)] string columnName, params string[] columns)
        {
            var operation = new AddForeignKeyOperation { SubsetTableName = table.TableName };
            operation.SubsetColumns.Add(columnName);
            operation.SubsetColumns.AddRange(columns);
            // The operation is added now, so it follows the table and any sequences that
            // WithColumns added for it.
            migration.AddOperation(operation);
            return new FluentAddForeignKey(operation, this);
        }

        public FluentAddTableIndex Index(ColumnWithSortOrder column, params ColumnWithSortOrder[] columns)
        {
            // The first column is a separate parameter, so an index always has at least one
            // column; the rest follow in the order given.
            return AddIndex(false, new[] { column }.Concat(columns).ToArray());
        }

        public FluentAddTableIndex Index([Localizable(false)] string columnName, params string[] columns)
        {
            // Plain names become ColumnWithSortOrder through its one-argument constructor and take
            // whatever order that sets.
            return AddIndex(false, new[] { columnName }.Concat(columns).Select(x => new ColumnWithSortOrder(x)).ToArray());
        }

        public FluentAddTableIndex Unique(ColumnWithSortOrder column, params ColumnWithSortOrder[] columns)
        {
            return AddIndex(true, new[] { column }.Concat(columns).ToArray());
        }

        public FluentAddTableIndex Unique([Localizable(false)] string columnName, params string[] columns)
        {
            return AddIndex(true, new[] { columnName }.Concat(columns).Select(x => new ColumnWithSortOrder(x)).ToArray());
        }

        private FluentAddTableIndex AddIndex(bool isUnique, ColumnWithSortOrder[] columns)
        {
            // IsUnique makes the generator write CREATE UNIQUE INDEX; Name keeps the operation's
            // own value unless WithName sets it.
            var operation = new CreateIndexOperation { TableName = table.TableName, IsUnique = isUnique };
            operation.Columns.AddRange(columns);
            migration.AddOperation(operation);
            return new FluentAddTableIndex(migration, table, operation);
        }
    }

    /// <summary>
    /// The table options after an index, with the index's name to set.
    /// </summary>
    public class FluentAddTableIndex : FluentAddTableOptions
    {
        private readonly CreateIndexOperation operation;

        public FluentAddTableIndex(Migration migration, CreateTableOperation table, CreateIndexOperation operation)
            : base(migration, table)
        {
            this.operation = operation;
        }

        /// <summary>
        /// Changes the operation that is already in the migration's list, so the new name still
        /// reaches the generator.
        /// </summary>
        public FluentAddTableIndex WithName([Localizable(false)] string name)
        {
            operation.Name = name;
            return this;
        }
    }

    /// <summary>
    /// The table options after a primary key, with the key's name to set.
    /// </summary>
    public class FluentAddTablePrimaryKey : FluentAddTableOptions
    {
        private readonly AddPrimaryKeyOperation operation;

        public FluentAddTablePrimaryKey(Migration migration, CreateTableOperation table, AddPrimaryKeyOperation operation)
            : base(migration, table)
        {
            this.operation = operation;
        }

        /// <summary>
        /// The operation is the table's PrimaryKey, so the name lands in the CONSTRAINT clause of
        /// CREATE TABLE and replaces the PK_ default.
        /// </summary>
        public FluentAddTablePrimaryKey WithName([Localizable(false)] string name)
        {
            operation.Name = name;
            return this;
        }
    }
}
