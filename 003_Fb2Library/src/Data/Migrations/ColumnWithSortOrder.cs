/*
 * Holds one index column name with an optional sort order and collation, and turns the sort order
 * into a SQL suffix.
 */
using System;

namespace Fb2Library.Data.Migrations
{
    public class ColumnWithSortOrder
    {
        private readonly string columnName;

        public ColumnWithSortOrder(string columnName)
        {
            // A null or empty name throws ArgumentException, so ColumnName is never empty.
            if (String.IsNullOrEmpty(columnName))
                throw new ArgumentException("", columnName);
            this.columnName = columnName;
        }

        public string ColumnName
        {
            get { return this.columnName; }
        }

        public string OrderClause
        {
            get
            {
                // The leading space lets the suffix go straight after the column name, as in
                // "Title" + " DESC"; any other SortOrder value gives an empty string.
                switch (SortOrder)
                {
                    case SortOrder.Ascending:
                        return " ASC";
                    case SortOrder.Descending:
                        return " DESC";
                    default:
                        return String.Empty;
                }
            }
        }

        public SortOrder SortOrder { get; set; }
        public string Collate { get; set; }
    }
}
