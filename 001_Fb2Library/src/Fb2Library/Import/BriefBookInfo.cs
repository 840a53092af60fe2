/*
 * Presents one book's summary metadata from one of two sources: a database record with its linked
 * authors, genres and translators, or a parsed FictionBook document. The constructor that is
 * called decides the source. The database constructor fills _bookInfo and loads the four lists at
 * once, while the document constructor only stores the document. Most properties check _bookInfo
 * first, fall back to the document, and return null when neither source can answer. IsLocal
 * reports which source is in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Entities;
using Fb2Library.Utils;
using VirtualFileSystem;
using Fb2Library.Services;
using Fb2Library.ObjectModel;
using System.Data.SQLite;
using System.Data;
using Fb2Library.Import.Helpers;

namespace Fb2Library.Import
{
    /// <summary>
    /// Read-only view over either source; an instance never switches source after construction.
    /// </summary>
    public class BriefBookInfo
    {
        /// <summary>
        /// Set only by the document constructor and null for database-backed instances.
        /// </summary>
        private readonly IFictionBook fictionBook;
        /// <summary>
        /// Set only by the database constructor; whether it is null decides which branch every
        /// dual-source property takes.
        /// </summary>
        private readonly BookRecord _bookInfo;
        private readonly List<IAuthorInfoNode> _bookAuthors;
        private readonly List<IAuthorInfoNode> _documentAuthors;
        private readonly List<IAuthorInfoNode> _translators;
        private readonly List<IGenreInfoNode> _genres;

        /// <summary>
        /// Runs four queries against db inside the constructor, so the connection must be usable
        /// now rather than when a property is first read. A null bookInfo throws before any query
        /// runs.
        /// </summary>
        public BriefBookInfo (DbManager db, BookRecord bookInfo)
		{
			if (bookInfo == null)
				throw new ArgumentNullException ("bookInfo");
			_bookInfo = bookInfo;

            // The first ToList pulls the rows from the database. Wrapping them in adapters happens
            // afterwards, in memory. LibraryId holds the numeric author id.
            _bookAuthors = (from a in db.GetTable<Author>()
                           join ba in db.GetTable<BookAuthor>() on a.Id equals ba.AuthorId
                           where ba.BookId == bookInfo.BookId
                           select new Author { LibraryId = a.Id, FirstName = a.FirstName, MiddleName = a.MiddleName, LastName = a.LastName, NickName = a.NickName })
                       .ToList()
                       .Select(a => (IAuthorInfoNode)new AuthorInfoAdapter(a))
                       .ToList();

            // The link table stores the genre's Name in its GenreId column, which is why the join
            // matches on Name. The adapter's second argument is passed as null.
            _genres = (from g in db.GetTable<GenreInfo>()
                       join bg in db.GetTable<BookGenre>() on g.Name equals bg.GenreId
                       where bg.BookId == bookInfo.BookId
                       select new GenreInfo { Name = g.Name, RuDescription = g.RuDescription, EnDescription = g.EnDescription })
                       .ToList()
                       .Select(g => (IGenreInfoNode)new GenreInfoAdapter(g, null))
                       .ToList();

            // Document-author rows are copied into Author entities so the same AuthorInfoAdapter
            // can wrap them. LibraryId takes the row's AuthorId.
            _documentAuthors = (from a in db.GetTable<DocumentAuthor>()
                           join ba in db.GetTable<BookDocAuthor>() on a.AuthorId equals ba.AuthorId
                           where ba.BookId == bookInfo.BookId
                           select new Author { LibraryId = a.AuthorId, FirstName = a.FirstName, MiddleName = a.MiddleName, LastName = a.LastName, NickName = a.NickName })
                       .ToList()
                       .Select(a => (IAuthorInfoNode)new AuthorInfoAdapter(a))
                       .ToList();

            // Translators are mapped the same way as document authors, with LibraryId taken from
            // AuthorId.
            _translators = (from a in db.GetTable<Translator>()
                            join ba in db.GetTable<BookTranslator>() on a.AuthorId equals ba.AuthorId
                            where ba.BookId == bookInfo.BookId
                           select new Author { LibraryId = a.AuthorId, FirstName = a.FirstName, MiddleName = a.MiddleName, LastName = a.LastName, NickName = a.NickName })
                       .ToList()
                       .Select(a => (IAuthorInfoNode)new AuthorInfoAdapter(a))
                       .ToList();
		}

		/// <summary>
		/// Leaves _bookInfo and all four lists null; the properties never read the lists in this
		/// mode because the _bookInfo check fails first.
		/// </summary>
		public BriefBookInfo (IFictionBook fictionBook)
		{
			if (fictionBook == null)
				throw new ArgumentNullException ("fictionBook");
			this.fictionBook = fictionBook;
		}

		/// <summary>
		/// Null for document-backed instances.
		/// </summary>
		public BookInfo BookInfo { get { return _bookInfo; } }

        /// <summary>
        /// Has no database branch, so it is null for database-backed instances, and also for
        /// documents that are not an IDocumentContainer.
        /// </summary>
        public global::VirtualFileSystem.IFileObject BookFile
		{
			get 
            {
                IDocumentContainer document = fictionBook as IDocumentContainer;
				if (document != null)
					return document.FileObject;
                return null;
			}
		}

		public bool IsLocal { get { return (_bookInfo != null); } }

		/// <summary>
		/// Only database-backed books have an id; document-backed instances report null.
		/// </summary>
		public int? BookId { get { return (_bookInfo != null) ? _bookInfo.BookId : (int?)null; } }

		public IList<IAuthorInfoNode> Authors
		{
			get
			{
                // In database mode the list built in the constructor is returned; callers share
                // that instance.
                if (_bookInfo != null)
                    return _bookAuthors;
                else if ((fictionBook != null) && (fictionBook.TitleInfo != null))
					return fictionBook.TitleInfo.Authors;
				else
					return null;
			}
		}

		public IList<IAuthorInfoNode> DocumentAuthors
		{
			get
			{
                if (_bookInfo != null)
                    return _documentAuthors;
                else if ((fictionBook != null) && (fictionBook.DocumentInfo != null))
					return fictionBook.DocumentInfo.Authors;
				else
					return null;
			}
		}

        public IList<IAuthorInfoNode> Translators
        {
            get
            {
                // The document fallback reads translators from TitleInfo, not from DocumentInfo.
                if (_bookInfo != null)
                    return _translators;
                else if ((fictionBook != null) && (fictionBook.TitleInfo != null))
                    return fictionBook.TitleInfo.Translators;
                else
                    return null;
            }
        }

		public string BookTitle
		{
			get
			{
                if (_bookInfo != null)
                    return _bookInfo.BookTitle;
                else
                    if ((fictionBook != null) && (fictionBook.TitleInfo != null))
                        return fictionBook.TitleInfo.BookTitle;
				return null;
			}
		}

		public IList<IGenreInfoNode> Genres
		{
			get
			{
                if (_bookInfo != null)
                    return _genres;
                else if ((fictionBook != null) && (fictionBook.TitleInfo != null))
					return fictionBook.TitleInfo.Genres;
				else
					return null;
			}
		}

		/// <summary>
		/// Has no document fallback, unlike BookSequence.
		/// </summary>
		public int? BookSequenceId { get { return (_bookInfo != null) ? _bookInfo.SequenceId : (int?)null; } }

		public string BookSequence
		{
			get
			{
                if (_bookInfo != null)
                    return _bookInfo.Sequence;
                else
                    if (fictionBook != null)
                    {
                        if (fictionBook.TitleInfo != null)
                        {
                            // Returns the first sequence's name and ignores the rest; for
                            // sequences [A, B] the result is "A". An empty collection falls
                            // through to null.
                            foreach (var seq in fictionBook.TitleInfo.Sequences)
                                return seq.Name;
                        }
                    }
				return null;
			}
		}

		public string BookSequenceNumber
		{
			get
			{
				if (_bookInfo != null)
					return _bookInfo.SequenceNumber;
                else
                    if (fictionBook != null)
                    {
                        if (fictionBook.TitleInfo != null)
                        {
                            // Like BookSequence, only the first sequence is used, and its number
                            // is turned into text through a format string.
                            foreach (var seq in fictionBook.TitleInfo.Sequences)
                                return string.Format("{0}", seq.Number);
                        }
                    }
				return null;
			}
		}

		public bool? HasAnnotation
		{
			get
			{
                if (_bookInfo != null)
					return _bookInfo.HasAnnotation;
				else
                    if (fictionBook != null)
                    {
                        if (fictionBook.TitleInfo != null)
                        {
                            var annotation = fictionBook.TitleInfo.Annotation;
                            // An annotation object with empty text counts as false. A document
                            // with no TitleInfo yields null rather than false.
                            return (annotation != null) && (!string.IsNullOrEmpty(annotation.Annotation));
                        }
                    }
				return null;
			}
		}

		public bool? HasCoverimage
		{
			get
			{
                if (_bookInfo != null)
                    return _bookInfo.HasCoverimage;
                else if (fictionBook != null)
                    return fictionBook.CoverpageImage != null;
				return null;
			}
		}

		public string DocumentId
		{
			get
			{
                // In database mode the record's Id is returned as the document id.
                if (_bookInfo != null)
                    return _bookInfo.Id;
                else
                    if ((fictionBook != null) && (fictionBook.DocumentInfo != null))
                        return fictionBook.DocumentInfo.Id;
				return null;
			}
		}

		public string DocumentVersion
		{
			get
			{
                if (_bookInfo != null)
                    return _bookInfo.Version;
                else
                    if ((fictionBook != null) && (fictionBook.DocumentInfo != null))
                    {
                        // A missing document version yields null; otherwise the float is converted
                        // with ToVersionString.
                        var version = fictionBook.DocumentInfo.Version;
                        if (version == null)
                            return null;
                        else
                            return version.Value.ToVersionString();
                    }
				return null;
			}
		}

		public float? Version
		{
			get
			{
				float value;
                // The stored string is parsed with the invariant culture, so "1.5" reads as 1.5
                // whatever the current locale. If parsing fails in database mode, control falls to
                // the document branch, where fictionBook is null, so "abc" yields null.
                if ((_bookInfo != null) && (float.TryParse(_bookInfo.Version, NumberStyles.Float, CultureInfo.InvariantCulture, out value)))
					return value;
                else if ((fictionBook != null) && (fictionBook.DocumentInfo != null))
					return fictionBook.DocumentInfo.Version;
				else
					return null;
			}
		}

		public string FileName
		{
			get
			{
                // Database mode uses the stored file name; document mode needs an
                // IDocumentContainer.
                if (_bookInfo != null)
                    return _bookInfo.FileName;
                else
                {
                    var document = fictionBook as IDocumentContainer;
                    if (document != null)
                        return document.FileName;
                }
				return null;
			}
		}

        public string FileUrl
        {
            get
            {
                // In database mode the stored FilePath serves as the URL.
                if (_bookInfo != null)
                    return _bookInfo.FilePath;
                else
                {
                    var document = fictionBook as IDocumentContainer;
                    if (document != null)
                        return document.FileUrl;
                }
                return null;
            }
        }

		public long? FileSize
		{
			get
			{
                // Null in document mode when the document is not an IDocumentContainer.
                if (_bookInfo != null)
                    return _bookInfo.FileSize;
                else
                {
                    var document = fictionBook as IDocumentContainer;
                    if (document != null)
                        return document.FileSize;
                }
				return null;
			}
		}

		public DateTime? FileDate
		{
			get
			{
                // Database mode returns the stored file date; document mode asks the container.
                if (_bookInfo != null)
					return _bookInfo.FileDate;
				else
                {
                    var document = fictionBook as IDocumentContainer;
                    if (document != null)
                        return document.FileDate;
                }
				return null;
			}
		}

		public string FileExtension
		{
			get
			{
                // The stored extension is returned as it is, without the uppercasing applied in
                // document mode.
                if (_bookInfo != null)
                    return _bookInfo.Extension;
                else
                {
                    var document = fictionBook as IDocumentContainer;
                    if (document != null)
                    {
                        if (document.FileObject != null)
                        {
                            // The file object's extension is used whole and uppercased; an empty
                            // or null extension moves on to the MIME fallback.
                            var s = document.FileObject.Name.Extension;
                            if (!string.IsNullOrEmpty(s))
                                return s.ToUpperInvariant();
                        }
                    }
                    // Reached when the document has no container or file object, or its extension
                    // is empty. Substring(1) drops the first character of the MIME default
                    // extension, so a value such as ".fb2" becomes "FB2".
                    var mime = fictionBook.MimeType;
                    if (mime != null)
                    {
                        var s = mime.DefaultExtension;
                        if (!string.IsNullOrEmpty(s))
                            return s.Substring(1).ToUpperInvariant();
                    }
                }
				return null;
			}
		}
    }
}
