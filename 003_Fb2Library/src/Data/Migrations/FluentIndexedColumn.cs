/*
 * Lets an index column be described in one expression, such as new
 * FluentIndexedColumn(name).Descending(), which can be passed to any overload taking
 * ColumnWithSortOrder.
 */
using System.ComponentModel;

namespace Fb2Library.Data.Migrations
{
    /// <summary>
    /// An index column whose collation and direction are set by chained calls.
    /// </summary>
    public class FluentIndexedColumn : ColumnWithSortOrder
    {
        public FluentIndexedColumn([Localizable(false)] string columnName)
            : base(columnName)
        {
        }

        /// <summary>
        /// base is needed here because this method's name hides the inherited Collate property.
        /// </summary>
        public FluentIndexedColumn Collate([Localizable(false)] string collationName)
        {
            base.Collate = collationName;
            return this;
        }

        /// <summary>
        /// Ascending and Descending overwrite the same property, so the last call in a chain wins.
        /// </summary>
        public FluentIndexedColumn Ascending()
        {
            SortOrder = SortOrder.Ascending;
            return this;
        }

        public FluentIndexedColumn Descending()
        {
            SortOrder = SortOrder.Descending;
            return this;
        }
    }
}
