using System.Collections.ObjectModel;
using System.Linq;
using BLToolkit.Data;
using BLToolkit.Data.Linq;

internal sealed partial class BookCollectionMigration
{
    /// <summary>
    /// Reads the collections, hangs each under its parent and numbers the forest depth first: the
    /// roots follow one another as the children of one node numbered 0 would. Every row then gets
    /// its Left and Right.
    /// </summary>
    private static void NumberTree(DbManager db)
    {
        var index = new CollectionIndex();
        foreach (CollectionRecord record in db.GetTable<CollectionRecord>().ToList())
            index.Add(record);

        var roots = new ObservableCollection<CollectionRecord>();
        foreach (CollectionRecord item in index)
        {
            if (item.ParentId.HasValue && index.Contains(item.ParentId.Value))
            {
                var holder = new NodeHolder { node = index[item.ParentId.Value] };
                holder.node.AddChild(item);
            }
            else
            {
                roots.Add(item);
            }
        }

        int next = 0;
        foreach (CollectionRecord root in roots)
            next = root.Right = NumberTree(root, next + 1);

        foreach (CollectionRecord item in index)
        {
            var scope = new ClosureScope { item = item };
            db.GetTable<CollectionRecord>().Where(c => c.CollectionId == scope.item.CollectionId)
                .Set(c => c.Left, scope.item.Left)
                .Set(c => c.Right, scope.item.Right)
                .Update();
        }
    }

    private sealed partial class CollectionRecord
    {
        private ObservableCollection<CollectionRecord> CreateChildren()
        {
            return new ObservableCollection<CollectionRecord>();
        }

        public void AddChild(CollectionRecord child)
        {
            Children.Add(child);
            child.Parent = this;
        }
    }
}
