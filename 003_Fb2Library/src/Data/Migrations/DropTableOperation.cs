/*
 * Records a table drop by name; the SQL generator writes DROP TABLE, passing the name through its
 * dialect's Name method.
 */
namespace Fb2Library.Data.Migrations
{
    public class DropTableOperation : MigrationOperation
    {
        private readonly string tableName;

        public DropTableOperation(string tableName)
        {
            this.tableName = tableName;
        }

        public string TableName
        {
            get { return tableName; }
        }
    }
}
