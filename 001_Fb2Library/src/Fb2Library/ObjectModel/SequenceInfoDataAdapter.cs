using BLToolkit.Data.Linq;

namespace Fb2Library.ObjectModel
{
    /// <summary>
    /// Base of the library's sequence adapters (SequenceInfoDataAdapter): a sequence row whose name
    /// is editable and saved through SaveChanges.
    /// </summary>
    internal abstract class SequenceInfoDataAdapter
    {
        public abstract int SequenceId { get; }

        public abstract string SequenceName { get; internal set; }

        public abstract void SaveChanges(DataContext dataContext);

        public virtual bool IsUnknown
        {
            get { return false; }
        }
    }
}
