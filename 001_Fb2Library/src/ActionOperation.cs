/// <summary>
/// Migration operation that runs an action against the database manager.
/// </summary>
internal sealed class ActionOperation : global::Fb2Library.Data.Migrations.MigrationOperation {
    private readonly System.Action<BLToolkit.Data.DbManager> action;

    /// <summary>
    /// Initializes a new instance of the <see cref="ActionOperation" /> class.
    /// </summary>
    ///
    /// <param name="act">
    /// The action to run when this operation is executed.
    /// </param>
    ///
    /// <exception cref="System.ArgumentNullException">
    /// If the value for the <paramref name="act"/> argument is null.
    /// </exception>
    public ActionOperation(System.Action<BLToolkit.Data.DbManager> act) {
        // Rejected here, so Execute never has to deal with a null action.
        if (act == null) {
            throw new System.ArgumentNullException("act");
        }

        action = act;
    }

    /// <summary>
    /// Runs the action.
    /// </summary>
    ///
    /// <param name="dbManager">
    /// The database manager object
    /// </param>
    public void Execute(BLToolkit.Data.DbManager dbManager) {
        // Exceptions from the action propagate to the caller unchanged.
        this.action(dbManager);
    }
}
