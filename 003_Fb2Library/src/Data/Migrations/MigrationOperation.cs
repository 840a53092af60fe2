namespace Fb2Library.Data.Migrations
{
    /// <summary>
    /// One recorded schema step. A generator turns each kind into its statements.
    /// </summary>
    public abstract class MigrationOperation
    {
    }
}
