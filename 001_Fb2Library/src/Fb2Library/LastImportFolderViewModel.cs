using System.ComponentModel;
using System.Linq;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Entities;
using Fb2Library.Models;

namespace Fb2Library
{
    /// <summary>
    /// Ёлемент "ѕоследние добавленные".
    /// </summary>
    public class LastImportFolderViewModel : StandardFolderViewModel
    {
        /// <summary>
        /// Identifies the single database this folder is bound to.
        /// </summary>
        private readonly string databaseId;

        public LastImportFolderViewModel([Localizable(false)] string name, string databaseId) : base(name)
        {
            this.databaseId = databaseId;
        }

        /// <summary>
        /// The books added after the last book the database's collection record remembers from
        /// before the latest import; with no record, or none remembered, every book.
        /// </summary>
        internal override IQueryable<BookViewModel> GetQuery(DbManager db, int userid)
        {
            CollectionInfo collectionInfo = db.GetTable<CollectionInfo>().FirstOrDefault(c => c.DatabaseId == databaseId);
            IQueryable<BookViewModel> query = GetBaseQuery(db, userid);
            if (collectionInfo != null && collectionInfo.LastBookId != null)
            {
                int lastBookId = collectionInfo.LastBookId.Value;
                query = query.Where(b => b.BookId > lastBookId);
            }
            return query;
        }

        /// <summary>
        /// Carries the state shared by one import pass over the folder.
        /// </summary>
        private sealed class ImportContext
        {
            public CollectionInfo collectionInfo;
            public LastImportFolderViewModel owner;
            public DbManager dbManager;
            public int folderIndex;
        }
    }
}
