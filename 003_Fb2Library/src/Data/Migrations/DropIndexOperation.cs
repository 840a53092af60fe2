/*
 * Records an index drop by name alone; the SQL generator writes DROP INDEX with that quoted name.
 */
namespace Fb2Library.Data.Migrations
{
    public class DropIndexOperation : MigrationOperation
    {
        private readonly string name;

        public DropIndexOperation(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }
    }
}
