using System.ComponentModel;
using BLToolkit.Data;
using Fb2Library.Entities;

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
