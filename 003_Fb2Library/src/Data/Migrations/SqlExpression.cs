namespace Fb2Library.Data.Migrations
{
    /// <summary>
    /// SQL text given as a column default; the generators write it unquoted.
    /// </summary>
    public class SqlExpression
    {
        private readonly string sql;

        public SqlExpression(string sql)
        {
            this.sql = sql;
        }

        public string Sql
        {
            get { return sql; }
        }
    }
}
