/*
 * Adds numeric options to the fluent column builder: each call writes onto the inherited Column
 * and returns the same builder, so calls chain.
 */
namespace Fb2Library.Data.Migrations
{
    public class FluentNumericColumn : FluentColumn
    {
        public FluentNumericColumn(string columnName, SqlType columnType)
            : base(columnName, columnType)
        {
        }

        public FluentNumericColumn(string columnName, SqlType columnType, int length)
            : base(columnName, columnType, length)
        {
        }

        /// <summary>
        /// Stores the value as given, with no check against the scale or length, and returns this
        /// so Scale can follow.
        /// </summary>
        public FluentNumericColumn Precision(int precision)
        {
            Column.Precision = precision;
            return this;
        }

        public FluentNumericColumn Scale(int scale)
        {
            Column.Scale = scale;
            return this;
        }
    }
}
