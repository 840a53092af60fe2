/*
 * Defines a Firebird migration: Up creates table DPoint keyed by a non-null 40-character DOWN
 * column, with UP, TXT, FORMAT and PID columns, and Down drops it.
 */
using Fb2Library.Data.Migrations;

[MigrationExport("Firebird", 20130212)]
internal sealed class FirebirdInitialSchema : Migration
{
    public override void Up()
    {
        CreateTable("DPoint")
            .WithColumns(
                Column.String("DOWN", 40).NotNull().AsPrimaryKey(),
                Column.String("UP", 40),
                Column.Text("TXT"),
                Column.String("FORMAT", 8),
                Column.Int("PID")
            );
    }

    public override void Down()
    {
        DropTable("DPoint");
    }
}
