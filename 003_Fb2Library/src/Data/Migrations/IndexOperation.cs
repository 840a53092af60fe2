/*
 * Base data for index operations: the target table, the ordered index columns, and a name that
 * defaults to one built from them.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Fb2Library.Data.Migrations
{
    public abstract class IndexOperation : MigrationOperation
    {
        private string tableName;
        private string name;
        private readonly List<ColumnWithSortOrder> columns;

        protected IndexOperation()
        {
            columns = new List<ColumnWithSortOrder>();
        }

        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

        public string Name
        {
            // While no name is set, DefaultName is worked out again on each read, so columns added
            // later change it.
            get { return name ?? DefaultName; }
            set { name = value; }
        }

        public List<ColumnWithSortOrder> Columns
        {
            get { return columns; }
        }

        /// <summary>
        /// For table Books with columns Title and Lang this gives IX_Books_Title_Lang; with no
        /// columns it ends in an underscore, as IX_Books_.
        /// </summary>
        private string DefaultName
        {
            get
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "IX_{0}_{1}",
                    TableName,
                    string.Join(
                        "_",
                        columns.Select(x => x.ColumnName)));
            }
        }
    }
}
