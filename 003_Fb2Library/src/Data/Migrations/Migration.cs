/*
 * Base for schema migrations: subclasses write Up and Down using protected helpers that record
 * MigrationOperation objects in a private list, which is read later through the internal
 * Operations property. CreateTable, DropTable and DropIndex add their operation at once.
 * AlterTable and CreateIndex instead pass this migration to the builders they return. The nested
 * Column factories and the IndexedColumn overloads make column descriptions for those builders.
 * Operations build up in call order, and nothing here clears them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Fb2Library.Data.Migrations
{
    public abstract class Migration
    {
        public abstract void Up();
        public abstract void Down();

        /// <summary>
        /// The list keeps operations in the order Up or Down asked for them.
        /// </summary>
        private readonly List<MigrationOperation> operations = new List<MigrationOperation>();

        [Localizable(false)]
        protected class Column
        {
            public static FluentTextColumn String(string name)
            {
                return new FluentTextColumn(name, SqlType.NVarCharMax);
            }

            /// <summary>
            /// With a length, String maps to NVarChar and sets MaxLength; without one it uses
            /// NVarCharMax.
            /// </summary>
            public static FluentTextColumn String(string name, int length)
            {
                return new FluentTextColumn(name, SqlType.NVarChar, length);
            }

            public static FluentTextColumn Text(string name)
            {
                return new FluentTextColumn(name, SqlType.NText);
            }

            public static FluentColumn Binary(string name)
            {
                return new FluentColumn(name, SqlType.VarBinary);
            }

            public static FluentColumn SmallInt(string name)
            {
                return new FluentColumn(name, SqlType.SmallInt);
            }

            public static FluentColumn Int(string name)
            {
                return new FluentColumn(name, SqlType.Int);
            }

            public static FluentColumn BigInt(string name)
            {
                return new FluentColumn(name, SqlType.BigInt);
            }

            public static FluentColumn Date(string name)
            {
                return new FluentColumn(name, SqlType.Date);
            }

            public static FluentColumn DateTime(string name)
            {
                return new FluentColumn(name, SqlType.DateTime);
            }

            public static FluentColumn Boolean(string name)
            {
                return new FluentColumn(name, SqlType.Boolean);
            }

            public static FluentColumn Guid(string name)
            {
                return new FluentColumn(name, SqlType.Guid);
            }

            public static FluentCustomColumn Custom(string name)
            {
                return new FluentCustomColumn(name);
            }
        }

        protected virtual FluentCreateTable CreateTable([Localizable(false)] string tableName)
        {
            // The operation is recorded before the builder is returned, so it is present even if
            // no columns are added later.
            var createTableOperation = new CreateTableOperation(tableName);
            AddOperation(createTableOperation);
            return new FluentCreateTable(this, createTableOperation);
        }

        protected virtual FluentAlterTable AlterTable([Localizable(false)] string tableName)
        {
            // No operation is added here; the builder gets the migration and the table name
            // instead.
            return new FluentAlterTable(this, tableName);
        }

        protected virtual FluentCreateIndex CreateIndex([Localizable(false)] string indexName)
        {
            return new FluentCreateIndex(this, indexName);
        }

        /// <summary>
        /// Same as CreateIndex, but passes an extra true argument to the builder.
        /// </summary>
        protected virtual FluentCreateIndex CreateUniqueIndex([Localizable(false)] string indexName)
        {
            return new FluentCreateIndex(this, indexName, true);
        }

        protected void DropTable([Localizable(false)] string tableName)
        {
            var dropTableOperation = new DropTableOperation(tableName);
            AddOperation(dropTableOperation);
        }

        protected void DropIndex([Localizable(false)] string indexName)
        {
            var dropIndexOpertion = new DropIndexOperation(indexName);
            AddOperation(dropIndexOpertion);
        }

        protected ColumnWithSortOrder IndexedColumn([Localizable(false)] string name, SortOrder sortOrder)
        {
            // The ColumnWithSortOrder constructor throws for a null or empty name.
            return new ColumnWithSortOrder(name) { SortOrder = sortOrder };
        }

        protected ColumnWithSortOrder IndexedColumn([Localizable(false)] string name, SortOrder sortOrder, [Localizable(false)] string collate)
        {
            return new ColumnWithSortOrder(name) { SortOrder = sortOrder, Collate = collate };
        }

        /// <summary>
        /// This overload returns a fluent builder instead of a finished ColumnWithSortOrder.
        /// </summary>
        protected FluentIndexedColumn IndexedColumn([Localizable(false)] string columnName)
        {
            return new FluentIndexedColumn(columnName);
        }

        protected SqlExpression Expression([Localizable(false)] string sqlText)
        {
            return new SqlExpression(sqlText);
        }

        internal IEnumerable<MigrationOperation> Operations
        {
            get { return operations; }
        }

        /// <summary>
        /// Being protected internal lets builders in this assembly add operations to the migration
        /// that created them.
        /// </summary>
        protected internal void AddOperation(MigrationOperation operation)
        {
            operations.Add(operation);
        }
    }
}
