using BLToolkit.Data;
using Fb2Library.Data.Migrations;

/// <summary>
/// Migration statement that runs an <see cref="ActionOperation"/> on the migrator's database
/// manager, in the place the operation was recorded.
/// </summary>
internal sealed class ActionOperationStatement : MigrationStatement
{
    private readonly ActionOperation operation;

    public ActionOperationStatement(ActionOperation operation )
    {
        this.operation = operation;
    }

    public override void Execute(DbManager db )
    {
        operation.Execute(db);
    }
}
