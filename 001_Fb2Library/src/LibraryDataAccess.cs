/*
 * Stores FB2 book metadata through BLToolkit using MySQL-style SQL. Parsed book nodes become
 * BookInfo records. Authors, translators, document authors and sequences are looked up, and the
 * people are inserted when missing. CreateBookInfo or BuildUpdatedBookInfo fills a BookInfo from
 * the parsed book. SaveCoverpage then inserts it and stores the generated BookId, which the custom
 * data rows and SaveBookAuthors key on, while UpdateBookRecord rewrites an existing row instead.
 * The UpdateBookFields flags gate the same fields in BuildUpdatedBookInfo and UpdateBookRecord, so
 * both must change together; the lookup methods rethrow DataException as DatabaseException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;

using BLToolkit.Data;
using BLToolkit.Data.Linq;

using Fb2Library;
using Fb2Library.Entities;
using Fb2Library.Import;
using Fb2Library.ObjectModel;
using Fb2Library.Services;

/// <summary>
/// Exported through MEF as LibraryDataAccess with a NonShared policy, so each import gets its own
/// instance rather than a shared one.
/// </summary>
[PartCreationPolicy(CreationPolicy.NonShared)]
[Export(typeof(LibraryDataAccess))]
internal sealed class LibraryDataAccess : DataAccessBase
{
	/// <summary>
	/// Sent verbatim as the command text by UpdateStatistics, with no parameters.
	/// </summary>
	const string UpdateStatisticsCommand = "STATISTICS_UPDATE_COMMAND";

	/// <summary>
	/// Inserts one customdata row for a book and returns the new row id, because the trailing
	/// SELECT LAST_INSERT_ID() is read by ExecuteScalar and converted with the invariant culture.
	/// The backticks quote the value column name in MySQL syntax.
	/// </summary>
	static readonly Func<DbManager, int, ICustomInfoNode, int> InsertCustomInfoBinaryCompiled = 
	CompiledQuery.Compile<DbManager, int, ICustomInfoNode, int>((a, bookid, info) =>
		Convert.ToInt32(a.SetCommand(
			"INSERT INTO customdata (bookid,name,type,`value`) VALUES (@bookid,@name,@type,@value);SELECT LAST_INSERT_ID();",
				a.CreateParameters(new { bookid, name = info.Type, type = info.Type, @value = info.Value })
			).ExecuteScalar(), CultureInfo.InvariantCulture)
	);

	/// <summary>
	/// Inserts an author row and returns the scalar from LAST_INSERT_ID() as object; callers
	/// convert it with Convert.ToInt32. Unlike the document author and translator inserts, this one
	/// also writes author_info from Author.Info.
	/// </summary>
	static readonly Func<DbManager, Author, object> InsertAuthorCompiled =
	CompiledQuery.Compile<DbManager, Author, object>((a, info) =>
		a.SetCommand(
			"INSERT INTO author (fullname, fullname_ru, firstname, midlname, lastname, nickname, pubinfo, libid, author_info) VALUES " +
			"(@fullname, @fullname_ru, @firstname, @midlname, @lastname, @nickname, @pubinfo, @libid, @author_info);SELECT LAST_INSERT_ID();",
			a.CreateParameters(new
			{
				fullname = info.FullNameFl,
				fullname_ru = info.FullNameRu,
				firstname = info.FirstName,
				midlname = info.MiddleName,
				lastname = info.LastName,
				nickname = info.NickName,
				pubinfo = info.EMail,
				libid = info.LibraryId,
				author_info = info.Info
			})
	   ).ExecuteScalar());

	/// <summary>
	/// Same author table insert as InsertAuthorCompiled but without the author_info column, so that
	/// column is left to its database default.
	/// </summary>
	static readonly Func<DbManager, Author, object> InsertDocumentAuthorCompiled =
	CompiledQuery.Compile<DbManager, Author, object>((a, info) =>
		a.SetCommand(
			"INSERT INTO author (fullname, fullname_ru, firstname, midlname, lastname, nickname, pubinfo, libid) VALUES " +
			"(@fullname, @fullname_ru, @firstname, @midlname, @lastname, @nickname, @pubinfo, @libid);SELECT LAST_INSERT_ID();",
			a.CreateParameters(new
			{
				fullname = info.FullNameFl,
				fullname_ru = info.FullNameRu,
				firstname = info.FirstName,
				midlname = info.MiddleName,
				lastname = info.LastName,
				nickname = info.NickName,
				pubinfo = info.EMail,
				libid = info.LibraryId
			})
	   ).ExecuteScalar());

	/// <summary>
	/// Writes into the same author table and columns as InsertDocumentAuthorCompiled, so translator
	/// rows are not distinguished here by table or column.
	/// </summary>
	static readonly Func<DbManager, Author, object> InsertTranslatorCompiled =
	CompiledQuery.Compile<DbManager, Author, object>((a, info) =>
		a.SetCommand(
			"INSERT INTO author (fullname, fullname_ru, firstname, midlname, lastname, nickname, pubinfo, libid) VALUES " +
			"(@fullname, @fullname_ru, @firstname, @midlname, @lastname, @nickname, @pubinfo, @libid);SELECT LAST_INSERT_ID();",
			a.CreateParameters(new
			{
				fullname = info.FullNameFl,
				fullname_ru = info.FullNameRu,
				firstname = info.FirstName,
				midlname = info.MiddleName,
				lastname = info.LastName,
				nickname = info.NickName,
				pubinfo = info.EMail,
				libid = info.LibraryId
			})
	   ).ExecuteScalar());

	/// <summary>
	/// Links a book to an author with its position. INSERT IGNORE makes MySQL skip a row that would
	/// break a unique key instead of failing, so repeating the same link does not raise an error.
	/// </summary>
	static readonly Func<DbManager, int, int, int, int> InsertBookAuthorCompiled = 
	CompiledQuery.Compile<DbManager, int, int, int, int>((a, bookid, authorid, position) =>
		a.SetCommand(
			"INSERT IGNORE INTO books_author (bookid, authorid, author_order) VALUES (@bookid, @authorid, @author_order)",
			a.CreateParameters(new
			{
				bookid = bookid,
				authorid = authorid,
				author_order = position
			})
		).ExecuteNonQuery());

	/// <summary>
	/// Inserts the full books row, with the cover bytes passed separately from BookInfo, and
	/// returns LAST_INSERT_ID(); SaveCoverpage turns that into BookInfo.BookId.
	/// </summary>
	static readonly Func<DbManager, Fb2Library.Entities.BookInfo, byte[], object> insertBookIntoBooksCompiled = 
	CompiledQuery.Compile<DbManager, Fb2Library.Entities.BookInfo, byte[], object>((a, info, cover) =>
		a.SetCommand(
			"INSERT INTO books" +
			"(title, genrelist, annotation, keywords, docdate, docdate_text, " +
			"lang, source_lang, bookdate, bookdate_text, " +
			"publisher, book_name, book_city, " +
			"sequence, sequence_number, sequence_id, sequence_name, " +
			"src_url, src_ocr, " +
			"programused, book_version, history,year,isbn," +
			"cover, date_inserted, date_updated, " +
			"book_file_name, book_file_ext, book_file_size, book_path) " +
			"VALUES " +
			"(@title, @genrelist, @annotation, @keywords, @docdate, @docdate_text, " +
			"@lang, @source_lang, @bookdate, @bookdate_text, " +
			"@publisher, @book_name, @book_city, " +
			"@sequence, @sequence_number, @sequence_id, @sequence_name, " +
			"@src_url, @src_ocr, " +
			"@programused, @book_version, @history,@year,@isbn, " +
			"@cover, @date_inserted, @date_updated, " +
			"@book_file_name, @book_file_ext, @book_file_size, @book_path);" +
			"SELECT LAST_INSERT_ID();",
			a.CreateParameters(new
			{
				title = info.BookTitle,
				genrelist = info.Genrelist,
				annotation = info.Annotation,
				keywords = info.Keywords,
				docdate = info.DocumentDateValue,
				docdate_text = info.DocumentDateText,
				lang = info.Lang,
				source_lang = info.SrcLang,
				bookdate = info.DateValue,
				bookdate_text = info.DateText,
				publisher = info.Publisher,
				book_name = info.BookName,
				book_city = info.City,
				sequence = info.Sequence,
				sequence_number = info.SequenceNumber,
				sequence_id = info.SequenceId,
				sequence_name = info.Sequence,
				src_url = info.SrcUrl,
				src_ocr = info.SrcOcr,
				programused = info.ProgrammUsed,
				book_version = info.Version,
				history = info.History,
				year = info.Year,
				isbn = info.Isbn,
				cover = cover,
				date_inserted = info.DateInserted,
				date_updated = info.DateUpdated,
				book_file_name = info.FileName,
				book_file_ext = info.Extension,
				book_file_size = info.FileSize,
				book_path = info.FilePath
			})
		).ExecuteScalar());

	protected override void SaveBookAuthors(DbManager db, List<Author> authorList, BookInfo bookInfo)
	{
		if (authorList.Count > 0)
		{
			for (var i = 0; i < authorList.Count; i++)
			{
				Author author = authorList[i];
				// The list index becomes author_order, zero-based: authors [A, B] give (bookId,
				// A.Id, 0) and (bookId, B.Id, 1). bookInfo.BookId must already hold the inserted
				// book's id.
				InsertBookAuthorCompiled.Invoke(db, bookInfo.BookId, author.Id, i);
			}
		}
	}

	/// <summary>
	/// Builds a BookInfo for a new book from the title, document and publish sections plus the
	/// already resolved author, sequence and genre lists. It sets insert-only values: DateInserted,
	/// a null DateUpdated and FilePath.
	/// </summary>
	protected override BookInfo CreateBookInfo(IFictionBook book, List<Author> authorList, List<Author> translatorList, List<Author> documentAuthorList, List<Fb2Library.Entities.SequenceInfo> sequenceInfoList, List<IGenreInfoNode> internalGenreList, List<SettingGroup> genreList)
	{
		var info = new BookInfo(authorList, translatorList, documentAuthorList, sequenceInfoList, internalGenreList);

		// Genre, author and source URL lists are joined with the configured delimiter only when
		// non-empty, so an empty list leaves the property at its default.
		if (genreList.Count > 0)
		{
			info.Genrelist = TextSanitizer.JoinAll(fb2LibConfiguration.DefaultListDelimiter, genreList);
		}

		IAnnotationInfoNode annotationInfo = book.TitleInfo.Annotation;

		if (annotationInfo != null)
		{
			info.Annotation = annotationInfo.Annotation;
		}

		if (authorList.Count > 0)
		{
			info.AuthorList = TextSanitizer.JoinAll(fb2LibConfiguration.DefaultListDelimiter, authorList);
		}

		info.Keywords = book.TitleInfo.Keywords;
		info.BookTitle = book.TitleInfo.BookTitle;
		info.DateValue = book.TitleInfo.Date;
		info.DateText = book.TitleInfo.DateString;
		info.Lang = book.TitleInfo.Lang;
		info.SrcLang = book.TitleInfo.SourceLang;

		foreach (Fb2Library.Entities.SequenceInfo s in sequenceInfoList)
		{
			// Only the first sequence is used because the loop always breaks after one pass; an
			// empty list leaves the sequence fields unset.
			info.SequenceId = s.SequenceId;
			// Sequence names are cut to 125 characters before storage, and a number such as 3 is
			// written as "3" in the invariant culture.
			info.Sequence = TextSanitizer.Truncate(s.SequenceName, 125);
			if (s.SequenceNumber.HasValue)
			{
				info.SequenceNumber = s.SequenceNumber.Value.ToString(CultureInfo.InvariantCulture);
			}
			break;
		}
		
		info.ProgrammUsed = book.DocumentInfo.ProgramUsed;
		info.DocumentDateValue = book.DocumentInfo.Date;
		if (book.DocumentInfo.DateString != null)
		{
			info.DocumentDateText = book.DocumentInfo.DateString;
		}

		if (book.DocumentInfo.SourceUrl.Count > 0)
		{
			info.SrcUrl = TextSanitizer.JoinItems(fb2LibConfiguration.DefaultListDelimiter, book.DocumentInfo.SourceUrl);
		}
		
		info.SrcOcr = book.DocumentInfo.SourceOCR;
		info.Id = book.DocumentInfo.Id;
		// A missing document version is normalized as 0.
		info.Version = VersionHelpers.NormalizeVersionString(book.DocumentInfo.Version ?? 0);
		info.History = book.DocumentInfo.History;

		if (book.PublishInfo != null)
		{
			info.BookName = book.PublishInfo.BookName;
			info.Publisher = book.PublishInfo.Publisher;
			info.City = book.PublishInfo.City;

			int? year = book.PublishInfo.Year;
			if (year.HasValue)
			{
				info.Year = book.PublishInfo.Year.ToString();
			}

			info.Isbn = book.PublishInfo.ISBN;
		}
		
		// Local time is used for the insert timestamp, and DateUpdated stays null until an update
		// sets it.
		info.DateInserted = DateTime.Now;
		info.DateUpdated = null;

		var mimeType = book.MimeType;
		if (mimeType != null)
		{
			string extension = mimeType.DefaultExtension;
			if (!string.IsNullOrEmpty(extension))
			{
				// Substring(1) drops the first character of the default extension and upper-cases
				// the rest, so ".fb2" becomes "FB2". A null or empty extension is stored
				// unchanged.
				extension = extension.Substring(1).ToUpperInvariant();
			}
			info.Extension = extension;
		}

		var container = book as IDocumentContainer;
		if (container != null)
		{
			// File details come only from books that are also IDocumentContainer; a missing file
			// date falls back to the current time.
			info.FileDate = container.FileDate ?? DateTime.Now;
			info.FileSize = container.FileSize;
			info.FilePath = container.FileUrl;
		}
		info.Userid = Gblid();
		return info;
	}

	/// <summary>
	/// Builds a BookInfo for an existing bookId with only the flagged optional parts filled;
	/// unflagged genres, annotation, authors, title and sequences stay at their defaults.
	/// UpdateBookRecord omits the same flagged fields from the UPDATE, so those defaults never
	/// overwrite stored values.
	/// </summary>
	protected override BookInfo BuildUpdatedBookInfo(int bookId, IFictionBook book, UpdateBookFields updateBookFields, List<Author> authorList, List<Author> translatorList, List<Author> documentAuthorList, List<Fb2Library.Entities.SequenceInfo> sequenceInfoList, List<IGenreInfoNode> internalGenreList, List<SettingGroup> genreList)
	{
		var info = new BookInfo(authorList, translatorList, documentAuthorList, sequenceInfoList, internalGenreList);
		info.BookId = bookId;
		// Each check masks one flag, so a value combining Genres and Annotation passes both this
		// test and the next.
		if ((updateBookFields & UpdateBookFields.Genres) == UpdateBookFields.Genres)
		{
			if (genreList.Count > 0)
			{
				info.Genrelist = TextSanitizer.JoinAll(fb2LibConfiguration.DefaultListDelimiter, genreList);
			}
		}
		if ((updateBookFields & UpdateBookFields.Annotation) == UpdateBookFields.Annotation)
		{
			IAnnotationInfoNode annotationInfo = book.TitleInfo.Annotation;
			if (annotationInfo != null)
			{
				info.Annotation = annotationInfo.Annotation;
			}
		}
		if ((updateBookFields & UpdateBookFields.Authors) == UpdateBookFields.Authors)
		{
			if (authorList.Count > 0)
			{
				info.AuthorList = TextSanitizer.JoinAll(fb2LibConfiguration.DefaultListDelimiter, authorList);
			}
		}
		info.Keywords = book.TitleInfo.Keywords;
		if ((updateBookFields & UpdateBookFields.BookTitle) == UpdateBookFields.BookTitle)
		{
			info.BookTitle = book.TitleInfo.BookTitle;
		}
		info.DateValue = book.TitleInfo.Date;
		info.DateText = book.TitleInfo.DateString;
		info.Lang = book.TitleInfo.Lang;
		info.SrcLang = book.TitleInfo.SourceLang;
		if ((updateBookFields & UpdateBookFields.Sequences) == UpdateBookFields.Sequences)
		{
			foreach (Fb2Library.Entities.SequenceInfo s in sequenceInfoList)
			{
				info.SequenceId = s.SequenceId;
				info.Sequence = TextSanitizer.Truncate(s.SequenceName, 125);
				if (s.SequenceNumber.HasValue)
				{
					info.SequenceNumber = s.SequenceNumber.Value.ToString(CultureInfo.InvariantCulture);
				}
				break;
			}
		}
		info.ProgrammUsed = book.DocumentInfo.ProgramUsed;
		info.DocumentDateValue = book.DocumentInfo.Date;
		// Unlike CreateBookInfo, the document date text is copied even when null, and
		// UpdateBookRecord always writes it.
		info.DocumentDateText = book.DocumentInfo.DateString;

		if (book.DocumentInfo.SourceUrl.Count > 0)
		{
			info.SrcUrl = TextSanitizer.JoinItems(fb2LibConfiguration.DefaultListDelimiter, book.DocumentInfo.SourceUrl);
		}
		
		info.SrcOcr = book.DocumentInfo.SourceOCR;
		info.Id = book.DocumentInfo.Id;
		info.Version = VersionHelpers.NormalizeVersionString(book.DocumentInfo.Version ?? 0);
		info.History = book.DocumentInfo.History;

		if (book.PublishInfo != null)
		{
			info.BookName = book.PublishInfo.BookName;
			info.Publisher = book.PublishInfo.Publisher;
			info.City = book.PublishInfo.City;

			int? year = book.PublishInfo.Year;
			if (year.HasValue)
			{
				info.Year = book.PublishInfo.Year.ToString();
			}

			info.Isbn = book.PublishInfo.ISBN;
		}

		// DateUpdated is set only under the UpdateDate flag, matching the conditional binding in
		// UpdateBookRecord.
		if ((updateBookFields & UpdateBookFields.UpdateDate) == UpdateBookFields.UpdateDate)
		{
			info.DateUpdated = DateTime.Now;
		}

		var mimeType = book.MimeType;
		if (mimeType != null)
		{
			string extension = mimeType.DefaultExtension;
			if (!string.IsNullOrEmpty(extension))
			{
				extension = extension.Substring(1).ToUpperInvariant();
			}
			info.Extension = extension;
		}

		// FilePath is not set here, and UpdateBookRecord does not write book_path, so a stored
		// path is kept on update.
		var container = book as IDocumentContainer;
		if (container != null)
		{
			info.FileDate = container.FileDate ?? DateTime.Now;
			info.FileSize = container.FileSize;
		}
		info.Userid = Gblid();
		return info;
	}

	/// <summary>
	/// Inserts the books row and replaces bookInfo.BookId with the generated id. It then adds one
	/// customdata row per custom info node, skipping nodes with a null or empty Type.
	/// </summary>
	protected override void SaveCoverpage(DbManager db, BookInfo bookInfo, IFictionBook book)
	{
		bookInfo.BookId = Convert.ToInt32(insertBookIntoBooksCompiled.Invoke(db, bookInfo, book.CoverpageImage));
		foreach (ICustomInfoNode info in book.CustomInfo)
		{
			if (string.IsNullOrEmpty(info.Type))
			{
				continue;
			}
			InsertCustomInfoBinaryCompiled.Invoke(db, bookInfo.BookId, info);
		}
	}

	/// <summary>
	/// Builds the SET list of an UPDATE at runtime. Always-updated fields are bound
	/// unconditionally, and flag-gated fields only when their flag is set. Custom data is then
	/// replaced wholesale.
	/// </summary>
	protected override void UpdateBookRecord(DbManager db, UpdateBookFields updateBookFields, BookInfo bookInfo, IFictionBook book)
	{
		List<MemberBinding> mb = new List<MemberBinding>(30);
		if ((updateBookFields & UpdateBookFields.Genres) == UpdateBookFields.Genres)
		{
			mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.Genrelist));
		}
		if ((updateBookFields & UpdateBookFields.Annotation) == UpdateBookFields.Annotation)
		{
			mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.Annotation));
		}
		if ((updateBookFields & UpdateBookFields.Authors) == UpdateBookFields.Authors)
		{
			mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.AuthorList));
		}
		mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.Keywords));
		if ((updateBookFields & UpdateBookFields.BookTitle) == UpdateBookFields.BookTitle)
		{
			mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.BookTitle));
		}
		mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.DateValue));
		mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.DateText));
		mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.Lang));
		if ((updateBookFields & UpdateBookFields.Coverpage) == UpdateBookFields.Coverpage)
		{
			// The cover is bound directly to book.CoverpageImage instead of a BookInfo property,
			// so the image is written only under the Coverpage flag.
			mb.Add(MemberBindingBuilder<BookInfo>.BindValue(i => i.Coverpage, book.CoverpageImage));
		}
		mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.SrcLang));
		if ((updateBookFields & UpdateBookFields.Sequences) == UpdateBookFields.Sequences)
		{
			mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.Sequence));
			mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.SequenceNumber));
			mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.SequenceId));
		}
		mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.ProgrammUsed));
		mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.DocumentDateValue));
		mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.DocumentDateText));
		mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.SrcUrl));
		mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.SrcOcr));
		mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.Version));
		mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.History));
		mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.BookName));
		mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.Publisher));
		mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.City));
		mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.Year));
		mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.Isbn));
		if ((updateBookFields & UpdateBookFields.UpdateDate) == UpdateBookFields.UpdateDate)
		{
			mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.DateUpdated));
		}
		mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.Extension));
		mb.Add(MemberBindingBuilder<BookInfo>.Bind(bookInfo, i => i.FileSize));
		// Wraps the bindings into an i => new BookInfo { ... } expression, which BLToolkit's
		// Update turns into the column assignments.
		var memberInit = Expression.Lambda<Func<BookInfo, BookInfo>>(Expression.MemberInit(Expression.New(typeof(BookInfo)), mb), Expression.Parameter(typeof(BookInfo), "i"));

		// Only the row whose BookId equals bookInfo.BookId is updated; no matching row means
		// nothing changes.
		db.GetTable<BookInfo>().Where(j => j.BookId == bookInfo.BookId).Update(memberInit);

		// Existing custom data for the book is deleted first, so the loop below leaves exactly the
		// current nodes with a non-empty Type.
		db.GetTable<CustomInfo>().Where(j => j.BookId == bookInfo.BookId).Delete();

		foreach (ICustomInfoNode info in book.CustomInfo)
		{
			if (!string.IsNullOrEmpty(info.Type))
			{
				InsertCustomInfoBinaryCompiled.Invoke(db, bookInfo.BookId, info);
			}
		}
	}

	public override IEnumerable<BookInfo> LoadBookInfoBySurrogateId(DbManager db, IFictionBook book)
	{
		// Returns an empty sequence for every book, so callers get no matches from this lookup.
		return Enumerable.Empty<BookInfo>();
	}

	public override void UpdateStatistics(DbManager db)
	{
		// Runs the statistics command as plain command text with no parameters.
		db.SetCommand(UpdateStatisticsCommand);
		db.ExecuteNonQuery();
	}

	/// <summary>
	/// The author's id in the source library, when the document gives a number.
	/// </summary>
	static int? ToLibraryId(string id)
	{
		int value;
		// Parses with invariant integer rules, which allow surrounding whitespace and a leading
		// sign: "42" gives 42, " -5 " gives -5, and null, "" or "abc" give null.
		return int.TryParse(id, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (int?)null;
	}

	#region LibraryDataAccess members

	/// <summary>
	/// Looks for an existing author in two stages. It tries a match through the author synonym
	/// table, then a direct match on the author table, and returns null when neither finds a row.
	/// The returned Author carries only Id and the four name parts.
	/// </summary>
	public override Author FindAuthor(IAuthorInfoNode author, DbManager db)
	{
		try
		{
			// Pairs each author with each of its synonym rows, so an author with several synonyms
			// can match through any of them.
			var synonyms = db.GetTable<Author>()
				.Join(db.GetTable<AuthorSynonym>(), j => j.Id, j => j.AuthorId, (j, js) => new { Author = j, Synonym = js });
			if (!string.IsNullOrEmpty(author.LastName))
			{
				synonyms = synonyms.Where(g => g.Synonym.LastName == author.LastName);
				if (!string.IsNullOrEmpty(author.FirstName))
				{
					synonyms = synonyms.Where(g => g.Synonym.FirstName == author.FirstName);
				}
				else
				{
					// In the synonym stage a missing first name matches both null and empty stored
					// values, unlike the author stage below, which accepts only null.
					synonyms = synonyms.Where(g => g.Synonym.FirstName == null || g.Synonym.FirstName == string.Empty);
				}
				if (!string.IsNullOrEmpty(author.MiddleName))
				{
					// A given middle name also matches synonyms with no middle name, so "Ivanov
					// Petr S." can match a synonym stored as "Ivanov Petr".
					synonyms = synonyms.Where(g => g.Synonym.MiddleName == author.MiddleName ||
						g.Synonym.MiddleName == null ||
						g.Synonym.MiddleName == string.Empty);
				}
			}
			else
			{
				// Synonyms are searched only by last name; without one this stage yields nothing
				// and the search falls through to the author table.
				synonyms = synonyms.Where(g => false);
			}
			// FirstOrDefault has no ordering, so with several matches the row returned is
			// whichever the database yields first.
			Author j2 = synonyms
				.Select(g => new Author { Id = g.Author.Id, FirstName = g.Author.FirstName, MiddleName = g.Author.MiddleName, LastName = g.Author.LastName, NickName = g.Author.NickName })
				.FirstOrDefault();
			if (j2 != null)
				return j2;

			// The direct search prefers last name, then nickname, then first name alone. The last
			// of these requires stored last name and nickname to be null. With no name parts at
			// all it matches authors whose three name fields are all null.
			IQueryable<Author> authors = db.GetTable<Author>().Select(i => i);
			if (!string.IsNullOrEmpty(author.LastName))
			{
				authors = authors.Where(i => i.LastName == author.LastName);
				if (!string.IsNullOrEmpty(author.FirstName))
				{
					authors = authors.Where(i => i.FirstName == author.FirstName);
				}
				else
				{
					// Only a null first name counts as missing here, so a row stored with an empty
					// first name does not match.
					authors = authors.Where(i => i.FirstName == null);
				}
				if (!string.IsNullOrEmpty(author.MiddleName))
				{
					authors = authors.Where(i => i.MiddleName == author.MiddleName || i.MiddleName == null);
				}
			}
			else if (!string.IsNullOrEmpty(author.NickName))
			{
				authors = authors.Where(i => i.NickName == author.NickName);
			}
			else if (!string.IsNullOrEmpty(author.FirstName))
			{
				authors = authors.Where(i => i.FirstName == author.FirstName && i.LastName == null && i.NickName == null);
				if (!string.IsNullOrEmpty(author.MiddleName))
				{
					authors = authors.Where(i => i.MiddleName == author.MiddleName || i.MiddleName == null);
				}
			}
			else
			{
				authors = authors.Where(i => i.LastName == null && i.NickName == null && i.FirstName == null);
			}
			Author j = authors
				.Select(i => new Author { Id = i.Id, FirstName = i.FirstName, MiddleName = i.MiddleName, LastName = i.LastName, NickName = i.NickName })
				.FirstOrDefault();
			if (j != null)
				return j;
		}
		catch (DataException de)
		{
			// Data layer failures are rethrown as DatabaseException with the same message and the
			// original as inner exception.
			throw new DatabaseException(de.Message, de);
		}
		return null;
	}

	/// <summary>
	/// Returns the matched author unchanged, or inserts a new one and returns it with the generated
	/// Id. Only newly inserted authors are added to transaction.AddedAuthors, which is why a null
	/// transaction is rejected up front.
	/// </summary>
	public override Author FindOrCreateAuthor(IAuthorInfoNode authorInfo, DbManager db, IDataAccessTransaction transaction)
	{
		if (authorInfo == null)
		{
			throw new ArgumentNullException("authorInfo");
		}
		if (db == null)
		{
			throw new ArgumentNullException("db");
		}
		if (transaction == null)
		{
			throw new ArgumentNullException("transaction");
		}
		try
		{
			Author author = FindAuthor(authorInfo, db);
			if (author != null)
			{
				return author;
			}
			author = new Author();
			// Empty name parts are stored as null, which keeps new rows findable by the null
			// checks in FindAuthor.
			author.FirstName = TextSanitizer.NullIfEmpty(authorInfo.FirstName);
			author.MiddleName = TextSanitizer.NullIfEmpty(authorInfo.MiddleName);
			author.LastName = TextSanitizer.NullIfEmpty(authorInfo.LastName);
			author.NickName = TextSanitizer.NullIfEmpty(authorInfo.NickName);
			// A non-numeric document id leaves LibraryId null rather than failing the insert.
			author.LibraryId = ToLibraryId(authorInfo.Id);
			if (authorInfo.Email.Count > 0)
			{
				author.EMail = TextSanitizer.JoinItems(fb2LibConfiguration.DefaultListDelimiter, authorInfo.Email);
			}
			if (authorInfo.Homepage.Count > 0)
			{
				author.Homepage = TextSanitizer.JoinItems(fb2LibConfiguration.DefaultListDelimiter, authorInfo.Homepage);
			}
			author.Info = authorInfo.AuthorInfo;
			author.Id = Convert.ToInt32(InsertAuthorCompiled.Invoke(db, author));
			// Registered after the insert so the entry already has its database Id.
			transaction.AddedAuthors.Add(author);
			return author;
		}
		catch (DataException de)
		{
			throw new DatabaseException(de.Message, de);
		}
	}

	/// <summary>
	/// Uses the same name preference as the author table stage of FindAuthor, but against
	/// DocumentAuthor with no synonym stage. It returns an Author whose Id is the row's AuthorId,
	/// or null.
	/// </summary>
	protected override Author FindDocumentAuthor(IAuthorInfoNode author, DbManager db)
	{
		try
		{
			IQueryable<DocumentAuthor> authors = db.GetTable<DocumentAuthor>().Select(i => i);
			if (!string.IsNullOrEmpty(author.LastName))
			{
				authors = authors.Where(g => g.LastName == author.LastName);
				if (!string.IsNullOrEmpty(author.FirstName))
				{
					authors = authors.Where(g => g.FirstName == author.FirstName);
				}
				else
				{
					authors = authors.Where(g => g.FirstName == null);
				}
				if (!string.IsNullOrEmpty(author.MiddleName))
				{
					authors = authors.Where(g => g.MiddleName == author.MiddleName || g.MiddleName == null);
				}
			}
			else if (!string.IsNullOrEmpty(author.NickName))
			{
				authors = authors.Where(g => g.NickName == author.NickName);
			}
			else if (!string.IsNullOrEmpty(author.FirstName))
			{
				authors = authors.Where(g => g.FirstName == author.FirstName && g.LastName == null && g.NickName == null);
				if (!string.IsNullOrEmpty(author.MiddleName))
				{
					authors = authors.Where(g => g.MiddleName == author.MiddleName || g.MiddleName == null);
				}
			}
			else
			{
				authors = authors.Where(g => g.LastName == null && g.NickName == null && g.FirstName == null);
			}
			return authors
				.Select(g => new Author
				{
					Id = g.AuthorId,
					FirstName = g.FirstName,
					MiddleName = g.MiddleName,
					LastName = g.LastName,
					NickName = g.NickName,
				})
				.FirstOrDefault();
		}
		catch (DataException de)
		{
			throw new DatabaseException(de.Message, de);
		}
	}

	/// <summary>
	/// Finds a matching document author or inserts a new author row without author_info. The new
	/// author is not recorded in any transaction list.
	/// </summary>
	public override Author FindOrCreateDocumentAuthor(IAuthorInfoNode authorInfo, DbManager db)
	{
		if (authorInfo == null)
		{
			throw new ArgumentNullException("authorInfo");
		}
		if (db == null)
		{
			throw new ArgumentNullException("db");
		}
		try
		{
			Author author = FindDocumentAuthor(authorInfo, db);
			if (author != null)
			{
				return author;
			}
			author = new Author();
			author.FirstName = TextSanitizer.NullIfEmpty(authorInfo.FirstName);
			author.MiddleName = TextSanitizer.NullIfEmpty(authorInfo.MiddleName);
			author.LastName = TextSanitizer.NullIfEmpty(authorInfo.LastName);
			author.NickName = TextSanitizer.NullIfEmpty(authorInfo.NickName);
			author.LibraryId = ToLibraryId(authorInfo.Id);
			if (authorInfo.Email.Count > 0)
			{
				author.EMail = TextSanitizer.JoinItems(fb2LibConfiguration.DefaultListDelimiter, authorInfo.Email);
			}
			if (authorInfo.Homepage.Count > 0)
			{
				author.Homepage = TextSanitizer.JoinItems(fb2LibConfiguration.DefaultListDelimiter, authorInfo.Homepage);
			}
			author.Id = Convert.ToInt32(InsertDocumentAuthorCompiled.Invoke(db, author));
			return author;
		}
		catch (DataException de)
		{
			throw new DatabaseException(de.Message, de);
		}
	}

	/// <summary>
	/// Applies the same name matching as FindDocumentAuthor to the Translator set, mapping AuthorId
	/// to Author.Id.
	/// </summary>
	protected override Author FindTranslator(IAuthorInfoNode author, DbManager db)
	{
		try
		{
			IQueryable<Translator> translators = db.GetTable<Translator>().Select(i => i);
			if (!string.IsNullOrEmpty(author.LastName))
			{
				translators = translators.Where(g => g.LastName == author.LastName);
				if (!string.IsNullOrEmpty(author.FirstName))
				{
					translators = translators.Where(g => g.FirstName == author.FirstName);
				}
				else
				{
					translators = translators.Where(g => g.FirstName == null);
				}
				if (!string.IsNullOrEmpty(author.MiddleName))
				{
					translators = translators.Where(g => g.MiddleName == author.MiddleName || g.MiddleName == null);
				}
			}
			else if (!string.IsNullOrEmpty(author.NickName))
			{
				translators = translators.Where(g => g.NickName == author.NickName);
			}
			else if (!string.IsNullOrEmpty(author.FirstName))
			{
				translators = translators.Where(g => g.FirstName == author.FirstName && g.LastName == null && g.NickName == null);
				if (!string.IsNullOrEmpty(author.MiddleName))
				{
					translators = translators.Where(g => g.MiddleName == author.MiddleName || g.MiddleName == null);
				}
			}
			else
			{
				translators = translators.Where(g => g.LastName == null && g.NickName == null && g.FirstName == null);
			}
			return translators
				.Select(g => new Author
				{
					Id = g.AuthorId,
					FirstName = g.FirstName,
					MiddleName = g.MiddleName,
					LastName = g.LastName,
					NickName = g.NickName,
				})
				.FirstOrDefault();
		}
		catch (DataException de)
		{
			throw new DatabaseException(de.Message, de);
		}
	}

	/// <summary>
	/// Resolves or inserts a translator in the same way as FindOrCreateDocumentAuthor, using the
	/// translator insert.
	/// </summary>
	public override Author FindOrCreateTranslator(IAuthorInfoNode translatorInfo, DbManager db, IDataAccessTransaction transaction)
	{
		if (translatorInfo == null)
		{
			throw new ArgumentNullException("translatorInfo");
		}
		if (db == null)
		{
			throw new ArgumentNullException("db");
		}
		try
		{
			Author translator = FindTranslator(translatorInfo, db);
			if (translator != null)
			{
				return translator;
			}
			translator = new Author();
			translator.FirstName = TextSanitizer.NullIfEmpty(translatorInfo.FirstName);
			translator.MiddleName = TextSanitizer.NullIfEmpty(translatorInfo.MiddleName);
			translator.LastName = TextSanitizer.NullIfEmpty(translatorInfo.LastName);
			translator.NickName = TextSanitizer.NullIfEmpty(translatorInfo.NickName);
			translator.LibraryId = ToLibraryId(translatorInfo.Id);
			if (translatorInfo.Email.Count > 0)
			{
				translator.EMail = TextSanitizer.JoinItems(fb2LibConfiguration.DefaultListDelimiter, translatorInfo.Email);
			}
			if (translatorInfo.Homepage.Count > 0)
			{
				translator.Homepage = TextSanitizer.JoinItems(fb2LibConfiguration.DefaultListDelimiter, translatorInfo.Homepage);
			}
			translator.Id = Convert.ToInt32(InsertTranslatorCompiled.Invoke(db, translator));
			return translator;
		}
		catch (DataException de)
		{
			throw new DatabaseException(de.Message, de);
		}
	}

	/// <summary>
	/// Matches a sequence only by exact name equality with info.Name and copies SequenceId,
	/// SequenceName and ParentId into a new object. It returns null when no row has that name.
	/// </summary>
	protected override Fb2Library.Entities.SequenceInfo FindSequence(ISequenceInfoNode info, DbManager db)
	{
		try
		{
			return db.GetTable<Fb2Library.Entities.SequenceInfo>().Where(i => i.SequenceName == info.Name).Select(i =>
				new Fb2Library.Entities.SequenceInfo() { SequenceId = i.SequenceId, SequenceName = i.SequenceName, ParentId = i.ParentId })
				.FirstOrDefault();
		}
		catch (DataException de)
		{
			throw new DatabaseException(de.Message, de);
		}
	}
	#endregion
}
