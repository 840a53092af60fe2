namespace Fb2Library.Data.Migrations
{
    /// <summary>
    /// Records the schema version a database reaches once the operations before it have run.
    /// </summary>
    public class UpdateVersionOperation : MigrationOperation
    {
        private readonly long version;

        public UpdateVersionOperation(long version)
        {
            this.version = version;
        }

        public long Version
        {
            get { return version; }
        }
    }
}
