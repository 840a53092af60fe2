/*
 * Builds operations against one existing table. Each AddColumn adds an AddColumnOperation to the
 * migration at once and returns the same builder, so chained columns become separate ALTER TABLE
 * statements.
 */
using System;
using System.ComponentModel;

namespace Fb2Library.Data.Migrations
{
    /// <summary>
    /// Changes to an existing table; each call records its own operation.
    /// </summary>
    public class FluentAlterTable : Fluent
    {
        private readonly Migration migration;
        private readonly string tableName;

        public FluentAlterTable(Migration migration, [Localizable(false)] string tableName)
        {
            if (migration == null)
                throw new ArgumentNullException("migration");

            this.migration = migration;
            this.tableName = tableName;
        }

        /// <summary>
        /// Only the column model is used; unlike FluentCreateTable, this ignores the key and
        /// auto-increment flags.
        /// </summary>
        public FluentAlterTable AddColumn(FluentColumn column)
        {
            migration.AddOperation(new AddColumnOperation(tableName, column.Column));
            return this;
        }
    }
}
