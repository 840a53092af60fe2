using Fb2Library.Entities;
using Fb2Library.ObjectModel;

namespace Fb2Library.Import {
    /// <summary>
    /// Base of the commands that write a book of the catalogue. The sequence fields stay unset for a book in no series.
    /// </summary>
    public abstract class ImportBookInfoCommandBase : AbstractImportCommand {
        public int Id { get; set; }
        public string GenreList { get; set; }
        public string AuthorList { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public string Lang { get; set; }
        public string SrcLang { get; set; }
        public float Version { get; set; }
        public string FileType { get; set; }
        public long FileSize { get; set; }
        public System.DateTime? Created { get; set; }
        public int? SequenceId { get; set; }
        public string SequenceName { get; set; }
        public string SequenceNumber { get; set; }
        public string Md5 { get; set; }
        public string DownloadUrl { get; set; }

        /// <summary>
        /// The book's record as the command's fields give it; a subtitle follows the title after
        /// a point.
        /// </summary>
        protected virtual BookInfo CreateBookInfo() {
            var bookInfo = new BookInfo();
            bookInfo.BookId = Id;
            bookInfo.BookTitle = string.IsNullOrEmpty(SubTitle) ? Title : Title + ". " + SubTitle;
            bookInfo.Genrelist = GenreList;
            bookInfo.AuthorList = AuthorList;
            bookInfo.Lang = Lang;
            bookInfo.SrcLang = SrcLang;
            bookInfo.Version = VersionHelpers.StandardizeVersion(Version);
            bookInfo.SequenceId = SequenceId;
            bookInfo.Sequence = SequenceName;
            bookInfo.SequenceNumber = SequenceNumber;
            bookInfo.Extension = FileType;
            bookInfo.FileSize = FileSize;
            bookInfo.FilePath = DownloadUrl;
            bookInfo.DateInserted = Created;
            return bookInfo;
        }
    }
}
