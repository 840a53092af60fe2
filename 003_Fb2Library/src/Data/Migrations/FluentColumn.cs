/*
 * Builds one column fluently. It wraps a ColumnModel and keeps the primary-key and auto-increment
 * flags on the builder, where internal properties expose them. Each setter changes that state and
 * returns the same instance so calls can be chained.
 */
using System;

namespace Fb2Library.Data.Migrations
{
    public class FluentColumn : Fluent
    {
        private readonly ColumnModel column;
        /// <summary>
        /// These flags live on the builder, not on ColumnModel, and can be read only through the
        /// internal properties.
        /// </summary>
        private bool isPrimaryKey;
        private bool isAutoIncrement;

        public FluentColumn(string columnName, SqlType columnType)
        {
            if (columnName == null)
                throw new ArgumentNullException("columnName");

            column = new ColumnModel(columnName, columnType);
        }

        /// <summary>
        /// Works like the two-argument constructor, then sets MaxLength to the given length.
        /// </summary>
        public FluentColumn(string columnName, SqlType columnType, int length)
            : this(columnName, columnType)
        {
            column.MaxLength = length;
        }

        internal ColumnModel Column
        {
            get { return column; }
        }

        internal bool IsPrimaryKey
        {
            get { return isPrimaryKey; }
        }

        internal bool IsAutoIncrement
        {
            get { return isAutoIncrement; }
        }

        public FluentColumn Length(int length)
        {
            column.MaxLength = length;
            return this;
        }

        public FluentColumn NotNull()
        {
            column.IsNullable = false;
            return this;
        }

        /// <summary>
        /// A primary-key column is also made non-nullable, so NotNull doesn't need to be called as
        /// well.
        /// </summary>
        public FluentColumn AsPrimaryKey()
        {
            isPrimaryKey = true;
            column.IsNullable = false;
            return this;
        }

        public FluentColumn AutoIncrement()
        {
            isAutoIncrement = true;
            return this;
        }

        public FluentColumn DefaultValue(object defaultValue)
        {
            column.DefaultValue = defaultValue;
            return this;
        }

        public FluentColumn Option(string option)
        {
            // A null or empty option throws ArgumentNullException, and each valid call adds one
            // more entry, so repeated options pile up.
            if (String.IsNullOrEmpty(option))
                throw new ArgumentNullException("option");

            column.ColumnOptions.Add(option);
            return this;
        }
    }
}
