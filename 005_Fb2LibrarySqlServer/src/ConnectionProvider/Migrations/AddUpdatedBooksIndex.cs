/*
 * Migration step 3 for "MsSql2008" creates a named composite index on BOOK, and Down removes it by
 * that name.
 */
namespace Fb2Library.SqlServer.ConnectionProvider.Migrations {
    using Fb2Library.Data.Migrations;

    /// <summary>Adds index on Book.DateUpdated column</summary>
    [MigrationExport("MsSql2008", 3)]
    internal class AddUpdatedBooksIndex : Migration {
        public override void Up() {
            // The key order is BOOKID, then DATEIN, then DATEUPDATED, so BOOKID is the leading
            // key.
            this.CreateIndex("IX_BOOK_UPDATEDBOOKS")
                .On("BOOK")
                .WithColumns(
                    this.IndexedColumn("BOOKID"),
                    this.IndexedColumn("DATEIN"),
                    this.IndexedColumn("DATEUPDATED"));
        }

        public override void Down() {
            this.DropIndex("IX_BOOK_UPDATEDBOOKS");
        }
    }
}
