/*
 * Maps rows of the VIEW_AUTHORS_LIST view to one author entry in the catalog, carrying its id,
 * name and count. DisplayName keeps its text in decomposed Unicode form, so GroupKey can drop the
 * combining accent marks and give an unaccented key. Title, Id and Url are all built from these
 * two mapped columns.
 */
using System;
using System.Data.Linq.Mapping;
using System.Globalization;
using System.Linq;
using System.Text;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Entities;
using Fb2Library.Services;
using Fb2Library.Providers;
namespace Fb2Library.Httpd.ViewModels
{
    [Table(Name="VIEW_AUTHORS_LIST")]
    public class AuthorViewModel : AbstractCatalogViewModel
    {

        private string displayName;
        private string groupKey;

        [Column(Name="AUTORID")]
        public int AuthorId { get; set; }

        [Column(Name="NAME")]
        public string DisplayName {
            get {
                return displayName;
            } 
            set {
                // Null clears the name. Any other value is stored decomposed, so "É" becomes "E"
                // followed by a combining acute accent.
                if (displayName != value) {
                    if (value != null)
                        displayName = value.Normalize(NormalizationForm.FormD);
                    else
                        displayName = null;
                }
            }
        }

        /// <summary>
        /// This is rebuilt on each read from the current displayName, keeping every character
        /// except non-spacing marks. For example, "Émile" is stored as E + U+0301 + "mile" and
        /// yields "Emile".
        /// </summary>
        public string GroupKey {
            get {
                if (groupKey == null && String.IsNullOrEmpty(displayName))
                    return null;
                StringBuilder builder = new StringBuilder(displayName.Length);
                foreach(char c in displayName) {
                    UnicodeCategory category = Char.GetUnicodeCategory(c);
                    if (category != UnicodeCategory.NonSpacingMark)
                        builder.Append(c);
                }
                this.groupKey = builder.ToString();
                return groupKey;
            }
        }

        public int Count { get; set; }

        public override string Title { get { return this.DisplayName; } }
    
        public override string Id { get { return String.Format("tag:root:author:{0}", this.AuthorId); } }

        public override string Url { get { return String.Format("/opds/author/{0}", this.AuthorId); } }
    }
}
