[global::Fb2Library.Data.Migrations.MigrationExport("Sqlite", 4, IsObligatory = true)]
internal sealed partial class BookCollectionMigration : global::Fb2Library.Data.Migrations.Migration {
    /// <summary>
    /// Set once on the first Up call and then reused by every later Up call.
    /// </summary>
    private static System.Action<BLToolkit.Data.DbManager> numberTreeAction;

    /// <summary>
    /// Assigns nested-set numbers depth-first: the node takes number as Left, and each child's
    /// Right is the value its own call returns. The node's own Right is left for the caller to set
    /// from this call's return value. For a node with two leaf children, called with 1: the node
    /// gets Left 1, the first child gets Left 2 and Right 3, the second gets Left 4 and Right 5,
    /// and the call returns 6.
    /// </summary>
    private static int NumberTree(BookCollectionMigration.CollectionRecord node, int number) {
        node.Left = number;
        var next = number;

        foreach (var child in node.Children) {
            next = child.Right = NumberTree(child, next + 1);
        }

        return next + 1;
    }

    /// <summary>
    /// Upgrade the database
    /// </summary>
    public override void Up() {
        // Set a field's column and default value
        AlterTable("COLLECTION")
            .AddColumn(Column.Int("LEFT").NotNull().DefaultValue(0));

        AlterTable("COLLECTION")
            .AddColumn(Column.Int("RIGHT").NotNull().DefaultValue(0));

        // Both columns are indexed because nested-set queries filter records by LEFT and RIGHT
        // ranges.
        CreateIndex("IDX_COLLECTION_LEFT").On("COLLECTION").WithColumns("LEFT");
        CreateIndex("IDX_COLLECTION_RIGHT").On("COLLECTION").WithColumns("RIGHT");

        // The numbering step is queued after the schema changes, so the LEFT and RIGHT columns
        // exist before it runs.
        if (numberTreeAction == null) numberTreeAction = NumberTree;
        AddOperation(new ActionOperation(numberTreeAction));
    }

    /// <summary>
    /// Downgrade the database
    /// </summary>
    public override void Down() {
    }

    /// <summary>
    /// The database record for a collection.
    /// </summary>
    [System.Data.Linq.Mapping.Table(Name = "COLLECTION")]
    private sealed partial class CollectionRecord : global::Fb2Library.BookCollectionTable {
        private readonly System.Lazy<System.Collections.ObjectModel.ObservableCollection<BookCollectionMigration.CollectionRecord>> children;
        private BookCollectionMigration.CollectionRecord parent;

        public CollectionRecord() {
            // The child list is only built by CreateChildren when Children is first read.
            this.children = new System.Lazy<System.Collections.ObjectModel.ObservableCollection<BookCollectionMigration.CollectionRecord>>(CreateChildren);
        }

        public System.Collections.ObjectModel.ObservableCollection<BookCollectionMigration.CollectionRecord> Children {
            get { return this.children.Value; }
        }

        public BookCollectionMigration.CollectionRecord Parent {
            get { return this.parent; }
            private set { this.parent = value; }
        }
    }

    /// <summary>
    /// Records are keyed by CollectionId, so adding a second record with the same id throws
    /// ArgumentException.
    /// </summary>
    private sealed class CollectionIndex : System.Collections.ObjectModel.KeyedCollection<int, BookCollectionMigration.CollectionRecord> {
        protected override int GetKeyForItem(BookCollectionMigration.CollectionRecord item) {
            return item.CollectionId;
        }
    }

    private sealed class NodeHolder {
        public BookCollectionMigration.CollectionRecord node;
    }

    private sealed class ClosureScope {
        public BookCollectionMigration.NodeHolder holder;
        public BookCollectionMigration.CollectionRecord item;
    }
}
