/// <summary>
/// Obligatory Sqlite migration number 5 that adds three columns to COLLECTION (a NOCASE-collated
/// DESCRIPTION, an ISSHARED flag defaulting to 0 and a MAXPERPAGE count defaulting to 500); Down
/// makes no changes.
/// </summary>
[global::Fb2Library.Data.Migrations.MigrationExport("Sqlite", 5, IsObligatory = true)]
internal sealed class ColumnsMigration : global::Fb2Library.Data.Migrations.Migration {
    /// <summary>
    /// Upgrade the database
    /// </summary>
    public override void Up() {
        AlterTable("COLLECTION").AddColumn(
            Column.String("DESCRIPTION")
            .Collate("NOCASE"));

        AlterTable("COLLECTION").AddColumn(Column.Boolean("ISSHARED").NotNull().DefaultValue(0));
        AlterTable("COLLECTION").AddColumn(Column.Int("MAXPERPAGE").NotNull().DefaultValue(500));

        // The index uses the column's NOCASE collation, so descriptions differing only in case
        // collide, while SQLite still allows several NULL descriptions.
        CreateUniqueIndex("IDX_COLLECTION_DESCRIPTION").On("COLLECTION")
            .WithColumns("DESCRIPTION");
    }

    /// <summary>
    /// Downgrade the database
    /// </summary>
    public override void Down() {
    }
}
