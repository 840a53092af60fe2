/*
 * Reads a book's row and its author, series and genre links once in the constructor, inside one
 * DbManager session, and keeps them. Every property then answers from those copies without going
 * back to the database. Translators and custom info are empty lists, annotation and cover are
 * absent, and the cover setters do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BLToolkit.Data;
using Fb2Library.Entities;
using Fb2Library.ObjectModel;
using Fb2Library.Providers;
using Fb2Library.Services;

/// <summary>
/// A library book seen as a FictionBook document: its title info is read from the library's
/// book row and the book's author, series and genre rows, so naming patterns and document writers
/// work on books whose file is not at hand.
/// </summary>
internal sealed class BookInfoAdapter : IFictionBook, ITitleInfoNode
{
    private readonly BookInfo book;
    private readonly IMimeType mimeType;
    private readonly List<IAuthorInfoNode> authors;
    private readonly List<ISequenceInfoNode> sequences;
    private readonly List<IGenreInfoNode> genres;
    private readonly List<IAuthorInfoNode> translators = new List<IAuthorInfoNode>();
    private readonly List<ICustomInfoNode> customInfo = new List<ICustomInfoNode>();

    /// <summary>
    /// The two-argument form leaves MimeType null.
    /// </summary>
    public BookInfoAdapter(BookInfo book, IConnectionProvider connectionProvider)
        : this(book, connectionProvider, null)
    {
    }

    public BookInfoAdapter(BookInfo book, IConnectionProvider connectionProvider, IMimeType mimeType)
    {
        if (book == null)
            throw new ArgumentNullException("book");

        this.mimeType = mimeType;
        int bookId = book.BookId;
        using (DbManager db = connectionProvider.CreateDbManager(connectionProvider.ConnectionString))
        {
            // Only the title, languages, keywords and dates are read; when no row matches, the
            // caller's book object is used as it is.
            this.book = db.GetTable<BookInfo>()
                .Where(b => b.BookId == bookId)
                .Select(b => new BookInfo { BookId = b.BookId, BookTitle = b.BookTitle, Lang = b.Lang, SrcLang = b.SrcLang, Keywords = b.Keywords, DateValue = b.DateValue, DateText = b.DateText })
                .FirstOrDefault() ?? book;

            // Authors come through BookAuthor joined to Author, each as an AuthorRecord with its
            // name parts, and ToList<IAuthorInfoNode> fixes the list's element type.
            authors = (from ba in db.GetTable<BookAuthor>()
                       join a in db.GetTable<Author>() on ba.AuthorId equals a.AuthorId
                       where ba.BookId == bookId
                       select new AuthorRecord { AuthorId = a.AuthorId, FirstName = a.FirstName, MiddleName = a.MiddleName, LastName = a.LastName, NickName = a.NickName })
                .ToList<IAuthorInfoNode>();

            sequences = ReadSequences(db, bookId).ToList<ISequenceInfoNode>();

            // The genre ids are materialized first so that each GenreEntry is built in memory,
            // with null as its second argument.
            genres = db.GetTable<BookGenre>()
                .Where(bg => bg.BookId == bookId)
                .Select(bg => bg.GenreId)
                .ToList()
                .Select(g => (IGenreInfoNode)new GenreEntry(g, null))
                .ToList();
        }
    }

    /// <summary>
    /// The series the book is linked to, with its number in each; a series number that isn't a whole
    /// number is left out, as FB2 keeps only those.
    /// </summary>
    internal static List<SequenceInfo> ReadSequences(DbManager db, int bookId)
    {
        // The rows are read before parsing because int.TryParse runs in memory, not inside the
        // query.
        return (from bs in db.GetTable<BookSequence>()
                join s in db.GetTable<Fb2Library.Entities.SequenceInfo>() on bs.SequenceId equals s.SequenceId
                where bs.BookId == bookId
                select new { s.SequenceId, s.SequenceName, bs.SequenceNumber })
            .ToList()
            .Select(s =>
            {
                int number;
                // A number "3" gives 3, while "2.5", other text or null give a null Number; the
                // series itself stays in the list.
                return new SequenceInfo { Id = s.SequenceId, Name = s.SequenceName, Number = int.TryParse(s.SequenceNumber, out number) ? number : (int?)null };
            })
            .ToList();
    }

    /// <summary>
    /// The adapter is its own title info; replacing it is refused because every value comes from
    /// the rows read in the constructor.
    /// </summary>
    public ITitleInfoNode TitleInfo
    {
        get { return this; }
        set { throw new NotSupportedException(); }
    }

    /// <summary>
    /// These three are plain slots that stay null until a caller sets them.
    /// </summary>
    public ITitleInfoNode SrcTitleInfo { get; set; }

    public IDocumentInfoNode DocumentInfo { get; set; }

    public IPublishInfoNode PublishInfo { get; set; }

    public IList<ICustomInfoNode> CustomInfo
    {
        get { return customInfo; }
    }

    public object BookId
    {
        get { return book.BookId; }
    }

    public IMimeType MimeType
    {
        get { return mimeType; }
    }

    /// <summary>
    /// No cover is kept: the getter returns null and the two methods below do nothing.
    /// </summary>
    public byte[] CoverpageImage
    {
        get { return null; }
    }

    public void SetCoverpageImage(byte[] content, string contentType, string fileName)
    {
    }

    public void ClearCoverpageImage()
    {
    }

    public string BookTitle
    {
        get { return book.BookTitle; }
    }

    public IList<IAuthorInfoNode> Authors
    {
        get { return authors; }
    }

    public IList<IAuthorInfoNode> Translators
    {
        get { return translators; }
    }

    public IList<IGenreInfoNode> Genres
    {
        get { return genres; }
    }

    public IList<ISequenceInfoNode> Sequences
    {
        get { return sequences; }
    }

    public IAnnotationInfoNode Annotation
    {
        get { return null; }
    }

    public string Keywords
    {
        get { return book.Keywords; }
    }

    public DateTime? Date
    {
        get { return book.DateValue; }
    }

    public string DateString
    {
        get { return book.DateText; }
    }

    public string Lang
    {
        get { return book.Lang; }
    }

    public string SourceLang
    {
        get { return book.SrcLang; }
    }
}
