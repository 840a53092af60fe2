/*
 * These classes build one foreign key fluently inside a table definition. Each builder holds the
 * same AddForeignKeyOperation and the parent FluentAddTableOptions. Each step changes the shared
 * operation and returns the next builder, whose members limit what can follow. References names
 * the target table and copies the source columns as target columns, and OnColumns can replace
 * them. OnUpdate and OnDelete can each be called once, in either order, and the second one returns
 * to the table options. PrimaryKey, ForeignKey, Index and Unique on every builder pass through to
 * the table options, so a new constraint can start before both actions are set.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Fb2Library.Data.Migrations
{
    /// <summary>
    /// The first step for a new foreign key; it offers only References, so the target table is
    /// named before anything else.
    /// </summary>
    public class FluentAddForeignKey : Fluent
    {
        /// <summary>
        /// This is the operation that every later step changes, and options is the table builder
        /// that the chain returns to.
        /// </summary>
        private readonly AddForeignKeyOperation operation;
        private readonly FluentAddTableOptions options;

        public FluentAddForeignKey(AddForeignKeyOperation operation,
                                   FluentAddTableOptions options)
        {
            this.operation = operation;
            this.options = options;
        }

        /// <summary>
        /// Only the columns already in SubsetColumns are copied, so a key on AuthorId that
        /// references Authors defaults to Authors(AuthorId).
        /// </summary>
        public FluentAddForeignKeyColumns References(
            [Localizable(false)] string tableName)
        {
            operation.SupersetTableName = tableName;
            foreach (var col in operation.SubsetColumns)
                operation.SupersetColumns.Add(col);
            return new FluentAddForeignKeyColumns(operation, options);
        }
    }

    /// <summary>
    /// The step after References: it can replace the target columns, set either action, or start
    /// another table constraint.
    /// </summary>
    public class FluentAddForeignKeyColumns : Fluent
    {
        private readonly AddForeignKeyOperation operation;
        private readonly FluentAddTableOptions options;

        public FluentAddForeignKeyColumns(AddForeignKeyOperation operation,
                                          FluentAddTableOptions options)
        {
            this.operation = operation;
            this.options = options;
        }

        public FluentAddForeignKeyOptions OnColumns(
            [Localizable(false)] string columnName,
            params string[] columns)
        {
            // Clearing first removes the defaults copied by References, so only the listed columns
            // are left.
            operation.SupersetColumns.Clear();
            // Union puts columnName first and drops duplicates; ("Id", "Lang", "Id") gives Id,
            // Lang.
            foreach (var col in new[] { columnName }.Union(columns))
                operation.SupersetColumns.Add(col);
            return new FluentAddForeignKeyOptions(operation, options);
        }

        /// <summary>
        /// Once the update action is set, the returned builder offers only OnDelete as the
        /// remaining action.
        /// </summary>
        public FluentAddForeignKeyDeleteOptions OnUpdate(ReferentialAction action)
        {
            operation.UpdateAction = action;
            return new FluentAddForeignKeyDeleteOptions(operation, options);
        }

        /// <summary>
        /// This mirrors OnUpdate and returns the builder that still offers OnUpdate.
        /// </summary>
        public FluentAddForeignKeyUpdateOptions OnDelete(ReferentialAction action)
        {
            operation.DeleteAction = action;
            return new FluentAddForeignKeyUpdateOptions(operation, options);
        }

        /// <summary>
        /// This and the members below hand off to the table options, and any action not yet set
        /// keeps its default value.
        /// </summary>
        public FluentAddTablePrimaryKey PrimaryKey(string columnName, params string[] columns)
        {
            return options.PrimaryKey(columnName, columns);
        }

        public FluentAddForeignKey ForeignKey([Localizable(false)] string columnName,
                                              params string[] columns)
        {
            return options.ForeignKey(columnName, columns);
        }

        public FluentAddTableIndex Index(ColumnWithSortOrder column, params ColumnWithSortOrder[] columns)
        {
            return options.Index(column, columns);
        }

        public FluentAddTableIndex Index(
            string columnName,
            params string[] columns)
        {
            return options.Index(columnName, columns);
        }

        public FluentAddTableIndex Unique(
            string columnName,
            params string[] columns)
        {
            return options.Unique(columnName, columns);
        }

        public FluentAddTableIndex Unique(
            ColumnWithSortOrder column,
            params ColumnWithSortOrder[] columns)
        {
            return options.Unique(column, columns);
        }
    }

    /// <summary>
    /// The step after OnColumns; it offers the same choices as FluentAddForeignKeyColumns, except
    /// that the target columns can't be changed again.
    /// </summary>
    public class FluentAddForeignKeyOptions : Fluent
    {
        private readonly AddForeignKeyOperation operation;
        private readonly FluentAddTableOptions options;

        public FluentAddForeignKeyOptions(AddForeignKeyOperation operation,
                                          FluentAddTableOptions options)
        {
            this.operation = operation;
            this.options = options;
        }

        /// <summary>
        /// Same as OnUpdate on FluentAddForeignKeyColumns: it sets the update action and leaves
        /// only OnDelete to follow.
        /// </summary>
        public FluentAddForeignKeyDeleteOptions OnUpdate(ReferentialAction action)
        {
            operation.UpdateAction = action;
            return new FluentAddForeignKeyDeleteOptions(operation, options);
        }

        public FluentAddForeignKeyUpdateOptions OnDelete(ReferentialAction action)
        {
            operation.DeleteAction = action;
            return new FluentAddForeignKeyUpdateOptions(operation, options);
        }

        /// <summary>
        /// Hands off to the table options, like the same member on the other builders.
        /// </summary>
        public FluentAddTablePrimaryKey PrimaryKey(string columnName, params string[] columns)
        {
            return options.PrimaryKey(columnName, columns);
        }

        public FluentAddForeignKey ForeignKey(string columnName,
                                              params string[] columns)
        {
            return options.ForeignKey(columnName, columns);
        }

        public FluentAddTableIndex Index(ColumnWithSortOrder column, params ColumnWithSortOrder[] columns)
        {
            return options.Index(column, columns);
        }

        public FluentAddTableIndex Index(string columnName, params string[] columns)
        {
            return options.Index(columnName, columns);
        }

        public FluentAddTableIndex Unique(string columnName, params string[] columns)
        {
            return options.Unique(columnName, columns);
        }

        public FluentAddTableIndex Unique(
            ColumnWithSortOrder column,
            params ColumnWithSortOrder[] columns)
        {
            return options.Unique(column, columns);
        }
    }

    /// <summary>
    /// Reached after OnUpdate; only the delete action is left to set here.
    /// </summary>
    public class FluentAddForeignKeyDeleteOptions : Fluent
    {
        private readonly AddForeignKeyOperation operation;
        private readonly FluentAddTableOptions options;

        public FluentAddForeignKeyDeleteOptions(AddForeignKeyOperation operation,
                                                FluentAddTableOptions options)
        {
            this.operation = operation;
            this.options = options;
        }

        /// <summary>
        /// It returns the shared options, not a new builder, which ends this foreign key with both
        /// actions set.
        /// </summary>
        public FluentAddTableOptions OnDelete(ReferentialAction action)
        {
            operation.DeleteAction = action;
            return options;
        }

        /// <summary>
        /// Starts another constraint on the table without setting a delete action.
        /// </summary>
        public FluentAddTablePrimaryKey PrimaryKey(string columnName, params string[] columns)
        {
            return options.PrimaryKey(columnName, columns);
        }

        public FluentAddForeignKey ForeignKey(string columnName,
                                              params string[] columns)
        {
            return options.ForeignKey(columnName, columns);
        }

        public FluentAddTableIndex Index(ColumnWithSortOrder column, params ColumnWithSortOrder[] columns)
        {
            return options.Index(column, columns);
        }

        public FluentAddTableIndex Index(
            string columnName,
            params string[] columns)
        {
            return options.Index(columnName, columns);
        }

        public FluentAddTableIndex Unique(
            string columnName,
            params string[] columns)
        {
            return options.Unique(columnName, columns);
        }

        public FluentAddTableIndex Unique(
            ColumnWithSortOrder column,
            params ColumnWithSortOrder[] columns)
        {
            return options.Unique(column, columns);
        }
    }

    /// <summary>
    /// Reached after OnDelete; it is the counterpart of FluentAddForeignKeyDeleteOptions, with
    /// OnUpdate as the last action.
    /// </summary>
    public class FluentAddForeignKeyUpdateOptions : Fluent
    {
        private readonly AddForeignKeyOperation operation;
        private readonly FluentAddTableOptions options;

        public FluentAddForeignKeyUpdateOptions(
            AddForeignKeyOperation operation,
            FluentAddTableOptions options)
        {
            this.operation = operation;
            this.options = options;
        }

        /// <summary>
        /// Ends the foreign key by returning the shared table options.
        /// </summary>
        public FluentAddTableOptions OnUpdate(ReferentialAction action)
        {
            operation.UpdateAction = action;
            return options;
        }

        [Localizable(false)]
        public FluentAddTablePrimaryKey PrimaryKey(string columnName, params string[] columns)
        {
            return options.PrimaryKey(columnName, columns);
        }

        [Localizable(false)]
        public FluentAddForeignKey ForeignKey(string columnName,
                                              params string[] columns)
        {
            return options.ForeignKey(columnName, columns);
        }

        public FluentAddTableIndex Index(ColumnWithSortOrder column, params ColumnWithSortOrder[] columns)
        {
            return options.Index(column, columns);
        }

        [Localizable(false)]
        public FluentAddTableIndex Index(
            string columnName,
            params string[] columns)
        {
            return options.Index(columnName, columns);
        }

        [Localizable(false)]
        public FluentAddTableIndex Unique(
            string columnName,
            params string[] columns)
        {
            return options.Unique(columnName, columns);
        }

        public FluentAddTableIndex Unique(ColumnWithSortOrder column, params ColumnWithSortOrder[] columns)
        {
            return options.Unique(column, columns);
        }
    }
}
