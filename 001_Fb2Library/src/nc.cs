using BLToolkit.Data;
using Fb2Library.Data.Migrations;

/// <summary>
/// Migration statement that runs an <see cref="ActionOperation"/> on the migrator's database
/// manager, in the place the operation was recorded.
/// </summary>
internal sealed class nc : MigrationStatement
{
    private readonly ActionOperation operation;

    public nc(ActionOperation operation )
    {
        this.operation = operation;
    }

    public override void Execute(DbManager db )
    {
        operation.Execute(db);
    }
}
