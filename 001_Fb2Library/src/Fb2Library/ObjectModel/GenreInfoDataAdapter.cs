using BLToolkit.Data.Linq;

namespace Fb2Library.ObjectModel
{
    /// <summary>
    /// Base of the library's genre adapters (GenreInfoDataAdapter): a genre row seen as an FB2
    /// genre node, its alias editable and saved through SaveChanges.
    /// </summary>
    internal abstract class GenreInfoDataAdapter : IGenreInfoNode
    {
        public abstract int GenreId { get; }

        public abstract string GenreCode { get; }

        public abstract string GenreAlias { get; internal set; }

        public abstract bool IsCustom { get; }

        public abstract void SaveChanges(DataContext dataContext);

        public virtual bool IsUnknown
        {
            get { return false; }
        }

        #region IGenreInfoNode Members

        string IGenreInfoNode.Genre
        {
            get { return GenreCode; }
        }

        int? IGenreInfoNode.Match
        {
            get { return null; }
        }

        #endregion
    }
}
