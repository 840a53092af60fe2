/*
 * Builds the first version of the library's SQLite schema: Up declares each table with its
 * columns, keys, indexes and unique rules through a fluent builder, and queues one data insert.
 * Every table is declared after every other table it references, so an edit that moves a
 * definition should keep referenced tables first. Most tables link back to books, master_bases,
 * series or the table named by StringTable.ejy(2004213900), and their delete actions decide which
 * child rows vanish with a parent and which only lose the link. Down is empty.
 */
using Fb2Library;
using Fb2Library.Data.Migrations;
using System;
using System.Linq.Expressions;
using BLToolkit.Data;
using BLToolkit.Data.Linq;


/// <summary>
/// The attribute names the "Sqlite" provider and sets version 1, IsInitial and InitialRevision 5;
/// the NOCASE collations used throughout are SQLite collations.
/// </summary>
[MigrationExport("Sqlite", 1, IsInitial = true, InitialRevision = 5)]
internal sealed class InitialSchemaMigration : Fb2Library.Data.Migrations.Migration {
    /// <summary>
    /// Each CreateTable chain reads as one table: WithColumns first, then keys and indexes. Column
    /// rules such as NotNull or DefaultValue apply to the column call they follow; the index and
    /// constraint calls after WithColumns apply to the whole table.
    /// </summary>
    public override void Up() {
        // Each text column here except description and site uses NOCASE, so values differing only
        // in ASCII letter case compare equal. SQLite's NOCASE does not fold non-ASCII letters, so
        // Cyrillic text still compares case-sensitively. The description index is built with
        // NOCASE even though the column is not. Unique("type") allows at most one row per non-null
        // type, because SQLite treats NULLs as distinct in a unique constraint.
        this.CreateTable("master_bases")
            .WithColumns(Column.Int("master_base_id").AsPrimaryKey().AutoIncrement(),
                         Column.Int("type"),
                         Column.String("remote_path").Collate("NOCASE"),
                         Column.String("local_dir").Collate("NOCASE"),
                         Column.String("name").Collate("NOCASE"),
                         Column.String("uid").Collate("NOCASE"),
                         Column.String("description"),
                         Column.String("site"),
                         Column.String("remote_ver"),
                         Column.Binary("icon"),
                         Column.Text("supported_extensions"),
                         Column.Text("supported_extensions_ex"),
                         Column.String("availability"))
            .Index(this.IndexedColumn("remote_path").Collate("NOCASE"))
            .Index(this.IndexedColumn("name").Collate("NOCASE"))
            .Index(this.IndexedColumn("uid").Collate("NOCASE"))
            .Index(this.IndexedColumn("description").Collate("NOCASE"))
            .Unique("type");

        // master_base_id is NotNull and cascades, so deleting or renumbering a master_bases row
        // deletes or updates its book_files rows. SQLite applies these actions only on connections
        // with foreign-key enforcement turned on.
        this.CreateTable("book_files")
            .WithColumns(Column.Int("id").AsPrimaryKey().AutoIncrement(),
                         Column.Int("master_base_id").NotNull(),
                         Column.String("name").Collate("NOCASE"),
                         Column.String("remote_path").Collate("NOCASE"),
                         Column.String("local_dir").Collate("NOCASE"),
                         Column.String("uid").Collate("NOCASE"),
                         Column.SmallInt("classification").NotNull().DefaultValue(0)).ForeignKey("master_base_id").References("master_bases").OnUpdate(ReferentialAction.Cascade).OnDelete(ReferentialAction.Cascade)
            .Index("master_base_id").Index(this.IndexedColumn("name").Collate("NOCASE"))
            .Index(this.IndexedColumn("remote_path").Collate("NOCASE"));

        // Series form a tree through parent_id. Because that column's name differs from the key
        // series_id, OnColumns names the target. Deleting a parent sets its children's parent_id
        // to null instead of deleting them. The unique NOCASE index on the
        // StringTable.ejy(2004216389) column makes two values that differ only in ASCII case
        // conflict.
        this.CreateTable("series")
            .WithColumns(Column.Int("series_id").AsPrimaryKey().AutoIncrement(),
                         Column.Int("type"),
                         Column.String(StringTable.ejy(2004216389)).Collate("NOCASE").NotNull(),
                         Column.Int("parent_id"))
            .Unique(this.IndexedColumn(StringTable.ejy(2004216389)).Collate("NOCASE"))
            .Unique("type")
            .ForeignKey("parent_id").References("series").OnColumns("series_id").OnUpdate(ReferentialAction.Cascade).OnDelete(ReferentialAction.SetNull).Index("parent_id");

        // This table's key column, StringTable.ejy(2004213947), is reused under the same name as
        // the foreign-key column in books and in most link tables below. Its NotNull string column
        // StringTable.ejy(2004216404) must be unique.
        this.CreateTable(StringTable.ejy(2004213900))
            .WithColumns(Column.Int(StringTable.ejy(2004213947)).AsPrimaryKey().AutoIncrement(),
                         Column.String(StringTable.ejy(2004216404)).NotNull(),
                         Column.Int(StringTable.ejy(2004216487)),
                         Column.Int(StringTable.ejy(2004216491)),
                         Column.String(StringTable.ejy(2004216509)))
            .Unique(StringTable.ejy(2004216404));

        // Both foreign keys use SetNull, so deleting a series or a StringTable.ejy(2004213900) row
        // keeps the book and only clears its link. The book's own "number" and "series_id" columns
        // sit beside book_sequence_links, which can hold further series links per book.
        // Unique("type") follows the same NULL rule as in master_bases.
        this.CreateTable("books")
            .WithColumns(Column.Int("book_id").AsPrimaryKey().AutoIncrement(),
                         Column.Int("type"),
                         Column.String(StringTable.ejy(2004216448)),
                         Column.Text(StringTable.ejy(2004216464)),
                         Column.String(StringTable.ejy(2004216545)),
                         Column.String(StringTable.ejy(2004216561)),
                         Column.String(StringTable.ejy(2004216512)),
                         Column.Date(StringTable.ejy(2004216531)),
                         Column.String(StringTable.ejy(2004216099)),
                         Column.String(StringTable.ejy(2004216113)),
                         Column.Binary(StringTable.ejy(2004216068)),
                         Column.String(StringTable.ejy(2004216084)),
                         Column.String(StringTable.ejy(2004216389)),
                         Column.String("number"),
                         Column.Int("series_id"),
                         Column.String(StringTable.ejy(2004216182)),
                         Column.Date(StringTable.ejy(2004216132)),
                         Column.String(StringTable.ejy(2004216147)),
                         Column.String(StringTable.ejy(2004216236)),
                         Column.String(StringTable.ejy(2004216252)),
                         Column.String(StringTable.ejy(2004216204)),
                         Column.Text(StringTable.ejy(2004216221)),
                         Column.String(StringTable.ejy(2004216298)),
                         Column.String(StringTable.ejy(2004216312)),
                         Column.String(StringTable.ejy(2004216279)),
                         Column.String(StringTable.ejy(2004216281)),
                         Column.String(StringTable.ejy(2004215851)),
                         Column.DateTime(StringTable.ejy(2004215869)),
                         Column.DateTime(StringTable.ejy(2004215822)),
                         Column.String("local_path"),
                         Column.BigInt(StringTable.ejy(2004215836)),
                         Column.String(StringTable.ejy(2004215919)),
                         Column.String(StringTable.ejy(2004215934)),
                         Column.DateTime(StringTable.ejy(2004215873)),
                         Column.Int(StringTable.ejy(2004213947)),
                         Column.String(StringTable.ejy(2004215888)))
            .ForeignKey("series_id").References("series").OnUpdate(ReferentialAction.Cascade).OnDelete(ReferentialAction.SetNull)
            .ForeignKey(StringTable.ejy(2004213947)).References(StringTable.ejy(2004213900)).OnUpdate(ReferentialAction.Cascade).OnDelete(ReferentialAction.SetNull)
            .Index("series_id")
            .Index(StringTable.ejy(2004213947))
            .Index(StringTable.ejy(2004215869))
            .Index(StringTable.ejy(2004215822))
            .Index(StringTable.ejy(2004215888))
            .Unique("type");

        // Rows belong to one book: book_id is NotNull and cascades on update and delete.
        this.CreateTable(StringTable.ejy(2004215972))
            .WithColumns(Column.Int("id").AsPrimaryKey().AutoIncrement(),
                         Column.Int("book_id").NotNull(),
                         Column.String(StringTable.ejy(2004213887)).NotNull(),
                         Column.Text(StringTable.ejy(2004215989)))
            .ForeignKey("book_id").References("books").OnUpdate(ReferentialAction.Cascade).OnDelete(ReferentialAction.Cascade)
            .Index("book_id");

        // This table keeps its own copy of the path, name and identifier columns with NOCASE
        // indexes. It has no foreign keys. Its key StringTable.ejy(2004215945) is the target of
        // the link table declared further down.
        this.CreateTable(StringTable.ejy(2004215993))
            .WithColumns(Column.Int(StringTable.ejy(2004215945)).AsPrimaryKey().AutoIncrement(),
                         Column.String("remote_path").Collate("NOCASE"),
                         Column.String("local_dir").Collate("NOCASE"),
                         Column.String("name").Collate("NOCASE"),
                         Column.String("uid").Collate("NOCASE"),
                         Column.String("site"),
                         Column.String("remote_ver"),
                         Column.Binary("icon"),
                         Column.Text("supported_extensions"))
            .Index(this.IndexedColumn("remote_path").Collate("NOCASE"))
            .Index(this.IndexedColumn("name").Collate("NOCASE"))
            .Index(this.IndexedColumn("uid").Collate("NOCASE"));

        // This table has the same layout as the previous one without icon and
        // supported_extensions. Its key StringTable.ejy(2004216054) is the target of a later link
        // table.
        this.CreateTable(StringTable.ejy(2004216038))
            .WithColumns(Column.Int(StringTable.ejy(2004216054)).AsPrimaryKey().AutoIncrement(),
                         Column.String("remote_path").Collate("NOCASE"),
                         Column.String("local_dir").Collate("NOCASE"),
                         Column.String("name").Collate("NOCASE"),
                         Column.String("uid").Collate("NOCASE"),
                         Column.String("site"),
                         Column.String("remote_ver"))
            .Index(this.IndexedColumn("remote_path").Collate("NOCASE"))
            .Index(this.IndexedColumn("name").Collate("NOCASE"))
            .Index(this.IndexedColumn("uid").Collate("NOCASE"));

        // The primary key is a string with no AutoIncrement, so every insert must supply its own
        // unique key value.
        this.CreateTable(StringTable.ejy(2004216004))
            .WithColumns(Column.String(StringTable.ejy(2004216022)).AsPrimaryKey(),
                         Column.String(StringTable.ejy(2004213864)),
                         Column.String(StringTable.ejy(2004219686)));

        // Child rows point to the previous table by StringTable.ejy(2004216022) with cascade on
        // update and delete. Renaming a parent key rewrites the children, and deleting a parent
        // removes them. This table's own string key StringTable.ejy(2004219708) is referenced by a
        // later link table.
        this.CreateTable(StringTable.ejy(2004219688))
            .WithColumns(Column.String(StringTable.ejy(2004216022)).NotNull(),
                         Column.String(StringTable.ejy(2004219708)).AsPrimaryKey(),
                         Column.String(StringTable.ejy(2004219662)),
                         Column.String(StringTable.ejy(2004219686)))
            .ForeignKey(StringTable.ejy(2004216022)).References(StringTable.ejy(2004216004)).OnDelete(ReferentialAction.Cascade).OnUpdate(ReferentialAction.Cascade)
            .Index(StringTable.ejy(2004216022));

        // This and the next link tables share one shape: book_id, a NotNull target id and a
        // NotNull int StringTable.ejy(2004219664) defaulting to 0. Deleting either side removes
        // the link row. No unique constraint covers the pair, so the same book and target can be
        // linked more than once.
        this.CreateTable(StringTable.ejy(2004214026))
            .WithColumns(Column.Int("id").AsPrimaryKey().AutoIncrement(),
                         Column.Int("book_id").NotNull(),
                         Column.Int("master_base_id").NotNull(),
                         Column.Int(StringTable.ejy(2004219664)).NotNull().DefaultValue(0))
            .ForeignKey("book_id").References("books").OnDelete(ReferentialAction.Cascade)
            .ForeignKey("master_base_id").References("master_bases").OnDelete(ReferentialAction.Cascade)
            .Index("book_id")
            .Index("master_base_id");

        // Links books to the table keyed by StringTable.ejy(2004215945); deleting a row on either
        // side deletes the link.
        this.CreateTable(StringTable.ejy(2004214043))
            .WithColumns(Column.Int("id").AsPrimaryKey().AutoIncrement(),
                         Column.Int("book_id").NotNull(),
                         Column.Int(StringTable.ejy(2004215945)).NotNull(),
                         Column.Int(StringTable.ejy(2004219664)).NotNull().DefaultValue(0))
            .ForeignKey("book_id").References("books").OnDelete(ReferentialAction.Cascade)
            .ForeignKey(StringTable.ejy(2004215945)).References(StringTable.ejy(2004215993)).OnDelete(ReferentialAction.Cascade)
            .Index("book_id")
            .Index(StringTable.ejy(2004215945));

        // Links books by a string key. The StringTable.ejy(2004219708) column must hold a key
        // value that exists in the table declared with that primary key.
        this.CreateTable(StringTable.ejy(2004214135))
            .WithColumns(Column.Int("id").AsPrimaryKey().AutoIncrement(),
                         Column.Int("book_id").NotNull(),
                         Column.String(StringTable.ejy(2004219708)).NotNull(),
                         Column.Int(StringTable.ejy(2004219664)).NotNull().DefaultValue(0))
            .ForeignKey("book_id").References("books").OnDelete(ReferentialAction.Cascade)
            .ForeignKey(StringTable.ejy(2004219708)).References(StringTable.ejy(2004219688)).OnDelete(ReferentialAction.Cascade)
            .Index("book_id")
            .Index(StringTable.ejy(2004219708));

        // Each link carries its own "number" string, so one book can sit in several series with a
        // different number in each.
        this.CreateTable("book_sequence_links")
            .WithColumns(Column.Int("id").AsPrimaryKey().AutoIncrement(),
                         Column.Int("book_id").NotNull(),
                         Column.Int("series_id").NotNull(),
                         Column.String("number"),
                         Column.Int(StringTable.ejy(2004219664)).NotNull().DefaultValue(0))
            .ForeignKey("book_id").References("books").OnDelete(ReferentialAction.Cascade)
            .ForeignKey("series_id").References("series").OnDelete(ReferentialAction.Cascade)
            .Index("book_id")
            .Index("series_id");

        // Links books to the table keyed by StringTable.ejy(2004216054), with the same
        // cascade-on-delete behaviour as the other link tables.
        this.CreateTable(StringTable.ejy(2004214096))
            .WithColumns(Column.Int("id").AsPrimaryKey().AutoIncrement(),
                         Column.Int("book_id").NotNull(),
                         Column.Int(StringTable.ejy(2004216054)).NotNull(),
                         Column.Int(StringTable.ejy(2004219664)).NotNull().DefaultValue(0))
            .ForeignKey("book_id").References("books").OnDelete(ReferentialAction.Cascade)
            .ForeignKey(StringTable.ejy(2004216054)).References(StringTable.ejy(2004216038)).OnDelete(ReferentialAction.Cascade)
            .Index("book_id")
            .Index(StringTable.ejy(2004216054));

        // Stores string and text values per book and per StringTable.ejy(2004213947) row, with a
        // DateTime column. Both foreign keys cascade, so a value disappears when its book or its
        // referenced row is deleted.
        this.CreateTable("book_field_strvalue_links")
            .WithColumns(Column.Int("id").AsPrimaryKey().AutoIncrement(),
                         Column.Int("book_id").NotNull(),
                         Column.Int(StringTable.ejy(2004213947)).NotNull(),
                         Column.String(StringTable.ejy(2004216404)), Column.Text(StringTable.ejy(2004219767)),
                         Column.DateTime(StringTable.ejy(2004219771)))
            .ForeignKey("book_id").References("books").OnDelete(ReferentialAction.Cascade)
            .ForeignKey(StringTable.ejy(2004213947)).References(StringTable.ejy(2004213900)).OnDelete(ReferentialAction.Cascade)
            .Index("book_id")
            .Index(StringTable.ejy(2004213947));

        // Integer values come with a date and a user_id. user_id has no foreign key, so any number
        // is accepted.
        this.CreateTable("book_field_integervalue_links")
            .WithColumns(Column.Int("id").AsPrimaryKey().AutoIncrement(),
                         Column.Int("book_id").NotNull(),
                         Column.Int(StringTable.ejy(2004213947)).NotNull(),
                         Column.Int("value"), Column.Date("date"),
                         Column.Int("user_id"))
            .ForeignKey("book_id").References("books").OnDelete(ReferentialAction.Cascade)
            .ForeignKey(StringTable.ejy(2004213947)).References(StringTable.ejy(2004213900)).OnDelete(ReferentialAction.Cascade)
            .Index("book_id")
            .Index(StringTable.ejy(2004213947));

        // Same columns and keys as book_field_strvalue_links. The table's name is the same
        // StringTable.ejy(2004219767) string used for one of its own text columns.
        this.CreateTable(StringTable.ejy(2004219767))
            .WithColumns(Column.Int("id").AsPrimaryKey().AutoIncrement(),
                         Column.Int("book_id").NotNull(),
                         Column.Int(StringTable.ejy(2004213947)).NotNull(),
                         Column.String(StringTable.ejy(2004216404)), Column.Text(StringTable.ejy(2004219767)),
                         Column.DateTime(StringTable.ejy(2004219771)))
            .ForeignKey("book_id").References("books").OnDelete(ReferentialAction.Cascade)
            .ForeignKey(StringTable.ejy(2004213947)).References(StringTable.ejy(2004213900)).OnDelete(ReferentialAction.Cascade)
            .Index("book_id")
            .Index(StringTable.ejy(2004213947));

        // value is NotNull with default 0, so an insert that omits it stores 0 rather than null.
        this.CreateTable("book_field_int16value_links")
            .WithColumns(Column.Int("id").AsPrimaryKey().AutoIncrement(),
                         Column.Int("book_id").NotNull(),
                         Column.Int(StringTable.ejy(2004213947)).NotNull(), Column.SmallInt("value").NotNull().DefaultValue(0))
            .ForeignKey("book_id").References("books").OnDelete(ReferentialAction.Cascade)
            .ForeignKey(StringTable.ejy(2004213947)).References(StringTable.ejy(2004213900)).OnDelete(ReferentialAction.Cascade)
            .Index("book_id")
            .Index(StringTable.ejy(2004213947));

        // Unlike the sibling tables, StringTable.ejy(2004213947) is nullable here. A row with null
        // in it matches no referenced row, so deletions in that table never cascade to it.
        this.CreateTable(StringTable.ejy(2004219797))
            .WithColumns(Column.Int("id").AsPrimaryKey().AutoIncrement(),
                         Column.Int("book_id").NotNull(),
                         Column.Int(StringTable.ejy(2004213947)),
                         Column.Int(StringTable.ejy(2004219801)).NotNull())
            .ForeignKey("book_id").References("books").OnDelete(ReferentialAction.Cascade)
            .ForeignKey(StringTable.ejy(2004213947)).References(StringTable.ejy(2004213900)).OnDelete(ReferentialAction.Cascade)
            .Index("book_id")
            .Index(StringTable.ejy(2004213947));

        // lc is a string primary key declared with length 40. SQLite does not enforce declared
        // text lengths, so longer values are still stored.
        this.CreateTable(StringTable.ejy(2004214163))
            .WithColumns(Column.String("lc", 40).AsPrimaryKey(), Column.String("str", 40),
                         Column.Text("text"), Column.String("format", 8),
                         Column.Int("refcount"));

        // Maps a string key to a NotNull format; with no AutoIncrement, every insert must supply
        // its own key.
        this.CreateTable(StringTable.ejy(2004219885))
            .WithColumns(Column.String(StringTable.ejy(2004219898)).AsPrimaryKey(),
                         Column.String("format").NotNull());

        // No primary key or unique constraint is declared, so SQLite identifies rows by its
        // implicit rowid and identical rows can repeat.
        this.CreateTable(StringTable.ejy(2004219855))
            .WithColumns(Column.String("format"), Column.SmallInt("rate"),
                         Column.String(StringTable.ejy(2004219428)), Column.String(StringTable.ejy(2004219432)),
                         Column.String("lc"));

        // Collections form a tree through parent_id, and deleting a parent cascades down the whole
        // chain of descendants. The left and right columns are NotNull with default 0. Each
        // WithName call names the index or unique constraint declared just before it. The NOCASE
        // unique column rejects values that differ only in ASCII case, and the int column
        // StringTable.ejy(2004217125) defaults to 500.
        this.CreateTable("book_collections")
            .WithColumns(Column.Int("collection_id").AsPrimaryKey().AutoIncrement(),
                         Column.Int("parent_id"), Column.String(StringTable.ejy(2004213864)).NotNull(),
                         Column.Int(StringTable.ejy(2004213887)).NotNull().DefaultValue(0),
                         Column.Text(StringTable.ejy(2004213826)),
                         Column.Int("left").NotNull().DefaultValue(0),
                         Column.Int("right").NotNull().DefaultValue(0),
                         Column.String(StringTable.ejy(2004217592)).Collate("NOCASE"),
                         Column.Boolean(StringTable.ejy(2004217555)).NotNull().DefaultValue(0),
                         Column.Int(StringTable.ejy(2004217125)).NotNull().DefaultValue(500)).ForeignKey("parent_id").References("book_collections").OnColumns("collection_id").OnDelete(ReferentialAction.Cascade)
            .Index("parent_id")
            .Index("left")
            .WithName(StringTable.ejy(2004217480))
            .Index("right")
            .WithName(StringTable.ejy(2004217568))
            .Unique(StringTable.ejy(2004217592))
            .WithName(StringTable.ejy(2004217141));

        // The insert is queued after the book_collections definition, so the table is already
        // declared when the row is added; moving it above CreateTable("book_collections") would
        // target a table not yet declared.
        this.AddOperation(new ActionOperation(db => {
            // Seeds a single collection with Type -1 and Left 1, Right 2; a 1 to 2 range leaves no
            // room for any value nested strictly between them.
            db.GetTable<BookCollectionTable>().Insert(() => new BookCollectionTable() { Name = "Прочитанное", Type = -1, Left = 1, Right = 2 });
        }));

        // The three-column unique constraint lets a book appear in a collection once for each
        // StringTable.ejy(2004213947) value; a second insert with all three equal fails. Deleting
        // the collection, the book or the referenced row removes the link.
        this.CreateTable("book_collection_links")
            .WithColumns(Column.Int("id").AsPrimaryKey().AutoIncrement(),
                         Column.Int("collection_id").NotNull(),
                         Column.Int("book_id").NotNull(), Column.Int(StringTable.ejy(2004213947)).NotNull())
            .ForeignKey("collection_id").References("book_collections").OnDelete(ReferentialAction.Cascade)
            .ForeignKey("book_id").References("books").OnDelete(ReferentialAction.Cascade)
            .ForeignKey(StringTable.ejy(2004213947)).References(StringTable.ejy(2004213900)).OnDelete(ReferentialAction.Cascade)
            .Index("collection_id")
            .Index("book_id")
            .Index(StringTable.ejy(2004213947))
            .Unique("collection_id", "book_id", StringTable.ejy(2004213947));

        // The unique constraint allows at most one row per book and StringTable.ejy(2004213947)
        // pair. The StringTable.ejy(2004213985) column is NotNull and indexed but has no foreign
        // key.
        this.CreateTable(StringTable.ejy(2004213904))
            .WithColumns(Column.Int("id").AsPrimaryKey().AutoIncrement(),
                         Column.Int(StringTable.ejy(2004213985)).NotNull(),
                         Column.Int("book_id").NotNull(), Column.Int(StringTable.ejy(2004213947)).NotNull())
            .ForeignKey("book_id").References("books").OnDelete(ReferentialAction.Cascade)
            .ForeignKey(StringTable.ejy(2004213947)).References(StringTable.ejy(2004213900)).OnDelete(ReferentialAction.Cascade)
            .Index(StringTable.ejy(2004213985))
            .Index("book_id")
            .Index(StringTable.ejy(2004213947))
            .Unique("book_id", StringTable.ejy(2004213947));

        // A book can hold many images, but each local_path at most once per book, and each row
        // needs non-null binary data. Deleting the book removes its rows.
        this.CreateTable("local_image_links")
            .WithColumns(Column.Int("id").AsPrimaryKey().AutoIncrement(),
                         Column.Int("book_id").NotNull(),
                         Column.String("local_path").NotNull(),
                         Column.Binary(StringTable.ejy(2004213974)).NotNull())
            .ForeignKey("book_id").References("books").OnDelete(ReferentialAction.Cascade)
            .Unique("book_id", "local_path");
    }

    public override void Down() {
    }
}
