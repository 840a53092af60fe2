/*
 * Maps a row of the SEQUENCES table to a catalog entry for a book series, and builds its title,
 * tag id and OPDS url from the series id and name. The name is stored in Unicode decomposed form
 * so that GroupKey can strip combining marks and give an accent-free key.
 */
using System;
using System.ComponentModel.Composition;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Fb2Library.Httpd.ViewModels
{
    [Table(Name = "SEQUENCES")]
    public class BookSerieViewModel : AbstractCatalogViewModel
    {
        #region Properties
        /// <summary>
        /// The database assigns this key, so new rows need no id before insert.
        /// </summary>
        [Column(Name = "SEQUENCEID", IsPrimaryKey = true, IsDbGenerated = true, CanBeNull = false)]
        public int SequenceId { get; set; }

        private string sequenceName;
        
        [Column(Name = "SEQUENCE")]
        public string SequenceName
        {
            get { return sequenceName; }
            set
            {
                if (sequenceName != value)
                {
                    // FormD splits accented letters into a base letter plus combining marks, which
                    // GroupKey then removes.
                    sequenceName = value != null ? value.Normalize(NormalizationForm.FormD) : null;
                }
            }
        }

        private string groupKey;

        public string GroupKey
        {
            get
            {
                if (groupKey == null && String.IsNullOrEmpty(sequenceName))
                    return null;

                StringBuilder buffer = new StringBuilder(sequenceName.Length);
                // Each read rebuilds the key from the current name; for example "Émile" decomposes
                // to E plus a combining acute and yields "Emile".
                foreach (char ch in sequenceName)
                {
                    if (Char.GetUnicodeCategory(ch) != System.Globalization.UnicodeCategory.NonSpacingMark)
                        buffer.Append(ch);
                }

                groupKey = buffer.ToString();

                return groupKey;
            }
        }

        public int Count { get; set; }
        #endregion

        public BookSerieViewModel()
        { }

        #region implemented abstract members of AbstractCatalogViewModel
        public override string Title
        {
            get { return SequenceName; }
        }

        public override string Id
        {
            // SequenceId 42 gives "tag:root:serie:42".
            get { return String.Format("tag:root:serie:{0}", this.SequenceId); }
        }

        public override string Url
        {
            get { return String.Format("/opds/serie/{0}", this.SequenceId); }
        }
        #endregion
    }
}
