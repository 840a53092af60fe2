/*
 * A column builder of SqlType.Custom whose definition text comes from Sql, chained like
 * FluentColumn.
 */
namespace Fb2Library.Data.Migrations
{
    public class FluentCustomColumn : FluentColumn
    {
        public FluentCustomColumn(string columnName)
            : base(columnName, SqlType.Custom)
        {
        }

        public FluentCustomColumn Sql(string sql)
        {
            Column.Sql = sql;
            return this;
        }
    }
}
