/*
 * Defines a Sqlite schema migration: Up builds three tables with the fluent builder, adding
 * cascading foreign keys, indexes and unique constraints, and Down drops the same three tables.
 * Every table and column name comes from StringTable.Get, so the same id always denotes the same
 * name.
 */
using Fb2Library.Data.Migrations;

[MigrationExport("Sqlite", 2)]
internal sealed class CreateTablesMigration:Migration {
    public override void Up() {
        // Rows here can point at a parent row in the same table: the nullable int column is a
        // foreign key onto this table's own auto-increment key. Deleting a row cascades to every
        // descendant, and that column is indexed for child lookups.
        CreateTable(StringTable.Get(2004213821))
            .WithColumns(new FluentColumn[] {
                Column.Int(StringTable.Get(2004213770)).AsPrimaryKey().AutoIncrement(),
                Column.Int(StringTable.Get(2004213785)),
                Column.String(StringTable.Get(2004213864)).NotNull(),
                Column.Int(StringTable.Get(2004213887)).NotNull().DefaultValue(0),
                Column.Text(StringTable.Get(2004213826))
            })
            .ForeignKey(StringTable.Get(2004213785)).References(StringTable.Get(2004213821)).OnColumns(StringTable.Get(2004213770)).OnDelete(ReferentialAction.Cascade)
            .Index(StringTable.Get(2004213785));

        // Link table joining a row of the first table with rows of two other tables. Each foreign
        // key cascades on delete, and the unique triple stops the same combination from being
        // stored twice.
        CreateTable(StringTable.Get(2004213847))
            .WithColumns(new FluentColumn[] {
                Column.Int(StringTable.Get(2004213921)).AsPrimaryKey().AutoIncrement(),
                Column.Int(StringTable.Get(2004213770)).NotNull(),
                Column.Int(StringTable.Get(2004213942)).NotNull(),
                Column.Int(StringTable.Get(2004213947)).NotNull()
            })
            .ForeignKey(StringTable.Get(2004213770)).References(StringTable.Get(2004213821)).OnDelete(ReferentialAction.Cascade)
            .ForeignKey(StringTable.Get(2004213942)).References(StringTable.Get(2004214597)).OnDelete(ReferentialAction.Cascade)
            .ForeignKey(StringTable.Get(2004213947)).References(StringTable.Get(2004213900)).OnDelete(ReferentialAction.Cascade)
            .Index(StringTable.Get(2004213770))
            .Index(StringTable.Get(2004213942))
            .Index(StringTable.Get(2004213947))
            .Unique(StringTable.Get(2004213770), StringTable.Get(2004213942), StringTable.Get(2004213947));

        // Same shape as the link table, but its first int column has no foreign key, and
        // uniqueness covers only the two referenced-table columns, so each such pair appears at
        // most once.
        CreateTable(StringTable.Get(2004213904))
            .WithColumns(new FluentColumn[] {
                Column.Int(StringTable.Get(2004213921)).AsPrimaryKey().AutoIncrement(),
                Column.Int(StringTable.Get(2004213985)).NotNull(),
                Column.Int(StringTable.Get(2004213942)).NotNull(),
                Column.Int(StringTable.Get(2004213947)).NotNull()
            })
            .ForeignKey(StringTable.Get(2004213942)).References(StringTable.Get(2004214597)).OnDelete(ReferentialAction.Cascade)
            .ForeignKey(StringTable.Get(2004213947)).References(StringTable.Get(2004213900)).OnDelete(ReferentialAction.Cascade)
            .Index(StringTable.Get(2004213985))
            .Index(StringTable.Get(2004213942))
            .Index(StringTable.Get(2004213947))
            .Unique(StringTable.Get(2004213942), StringTable.Get(2004213947));
    }

    public override void Down() {
        // The link table is dropped before the first table it references.
        DropTable(StringTable.Get(2004213847));
        DropTable(StringTable.Get(2004213821));
        DropTable(StringTable.Get(2004213904));
    }
}
